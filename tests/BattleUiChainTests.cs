using UnityEngine;
using Xunit;

// The chain popup: a skill by a second member while the first one's chain runs (PlayerManager.ExecSkill) shows the
// chain count 2 at the caster; it rises, fades and goes after its time, standing still while the battle is paused.
public class BattleUiChainTests
{
	// The popup under the overhead indicators (GetComponents: the placeholder parent would add what GetComponentInChildren asks)
	static ChainInfo Popup()
	{
		foreach (Transform t in InterfaceManager.Get().GetParentIndicator())
			foreach (ChainInfo c in t.GetComponents<ChainInfo>()) return c;
		return null;
	}

	[Fact]
	public void TwoMembersSkillsInARowShowChainTwo()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		Assert.True(GameRun.Frames(() => Commands.Find("Enemy_0") != null));	// the wave bonus slot is over
		for (int i = 0; i < 9; i++) InterfaceManager.Get().GetManaGagePanel().ProduceMana(ELEMENT_TYPE.ALL);
		BattleScreen.Tap("Chara_1");
		BattleScreen.Tap("Btn_Skill");
		Assert.Null(Popup());

		BattleScreen.Tap("Chara_0");
		BattleScreen.Tap("Btn_Skill");
		ChainInfo chain = Popup();
		Assert.Equal("btl_gui_num1_2", chain._numSprite.spriteName);
		float y = chain.transform.localPosition.y;
		EngineDriver.Step(5);
		Assert.True(chain.transform.localPosition.y > y);
		Assert.True(chain._logoSprite.color.a < 1.2f);

		BattleScreen.Tap("Btn_Pause");
		Vector3 held = chain.transform.localPosition;
		EngineDriver.Step(120);
		Assert.Equal(held, chain.transform.localPosition);
		BattleScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => chain == null, 120));
	}
}
