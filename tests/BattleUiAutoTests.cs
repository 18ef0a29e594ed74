using Xunit;

// The auto button: on, the fighters choose their foes from afar (the warriors' reach grows) and the button lights;
// off again, the reach and the button go back. (The fast button: BattleSpeedTests.)
public class BattleUiAutoTests
{
	[Fact]
	public void AutoTogglesTheFightersReach()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		PanelBattleGUI gui = InterfaceManager.Get().GetBattleGUI();
		BattleScreen.Tap("Btn_Auto");
		Assert.True(DataManager.battle.autoBattle);
		Assert.Equal(10.8f, Constants.WARRIOR_RADIUS);
		Assert.Equal("btl_gui_logo_Auto_B_02", gui._autoSpriteLabel.spriteName);
		BattleScreen.Tap("Btn_Auto");
		Assert.False(DataManager.battle.autoBattle);
		Assert.Equal(1.8f, Constants.WARRIOR_RADIUS);
		Assert.Equal("btl_gui_logo_Auto_B_01", gui._autoSpriteLabel.spriteName);
	}
}
