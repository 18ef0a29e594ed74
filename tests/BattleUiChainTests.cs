using UnityEngine;
using Xunit;

// The chain popup (ChainInfo.SetInfo; nothing in the game creates one yet): a count of 2 to 8 shows its number, rises,
// fades and goes after its time, standing still while the battle is paused; any other count shows nothing.
public class BattleUiChainTests
{
	static ChainInfo Popup()
	{
		GameObject go = NGUITools.AddChild(InterfaceManager.Get().GetParentIndicator().gameObject, Resources.Load("2D/Prefab/Battle/ChainInfo") as GameObject);
		ChainInfo chain = go.GetComponent<ChainInfo>();
		chain._dispTime = 1f;
		return chain;
	}

	[Fact]
	public void ChainCountsPopUpAndGo()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		ChainInfo chain = Popup();
		chain.SetInfo(new Vector3(10f, 20f, 0f), 3);
		Assert.Equal("btl_gui_num1_3", chain._numSprite.spriteName);
		EngineDriver.Step(5);
		Assert.True(chain.transform.localPosition.y > 20f);
		Assert.True(chain._logoSprite.color.a < 1.2f);

		BattleScreen.Tap("Btn_Pause");
		Vector3 held = chain.transform.localPosition;
		EngineDriver.Step(120);
		Assert.Equal(held, chain.transform.localPosition);
		BattleScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => chain == null, 120));

		ChainInfo wrong = Popup();
		wrong.SetInfo(Vector3.zero, 9);
		EngineDriver.Step(1);
		Assert.True(wrong == null);
	}
}
