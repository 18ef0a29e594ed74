using UnityEngine;
using Xunit;

// The portrait textures (CharaTexManager): the battle's start loads each member's face and whole-body pictures from
// their bundles; the info panel shows the face and the skill of the member tapped.
public class BattleUiPortraitTests
{
	[Fact]
	public void MembersFacesAreLoadedAndShown()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		CharaTexManager tex = InterfaceManager.Get().GetCharaTexManager();
		foreach (CharaBehavior cb in BattleScreen.Manager.GetMemberList(eCharaType.PLAYER)) {
			Assert.Equal(string.Format("cha_2d_face_{0:D5}", cb._param.cid), tex.GetFaceTexture(cb._param.cid).name);
			Assert.Equal(string.Format("cha_2d_whole_{0:D5}", cb._param.cid), tex.GetBodyTexture(cb._param.cid).name);
		}
		Assert.Null(tex.GetFaceTexture(99999));

		CharaBehavior second = Commands.Find("Chara_1").GetComponent<CharaBehavior>();
		BattleScreen.Tap("Chara_1");
		Assert.Same(tex.GetFaceTexture(second._param.cid), InterfaceManager.Get().GetCharaInfo()._texFace.mainTexture);
		Assert.Equal("Mending Arrow", InterfaceManager.Get().GetCharaInfo()._txtSkill.text);	// Fina's card's own skill
	}
}
