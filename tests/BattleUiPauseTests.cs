using Xunit;

// The pause button's dialog: continue goes on with the battle; give up asks again, and "no" there brings back the
// pause dialog, the battle still paused. (Give-up confirmed: BattleSpeedTests.)
public class BattleUiPauseTests
{
	[Fact]
	public void PauseContinuesOrAsksBeforeGivingUp()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		BattleScreen.Tap("Btn_Pause");
		Assert.True(BattleScreen.Manager.IsPause());
		Assert.Equal("ID_UI_DO_CONTINUE", BattleScreen.Label("Btn_OK"));
		Assert.Equal("ID_UI_GIVEUP", BattleScreen.Label("Btn_Cancel"));
		BattleScreen.Tap("Btn_OK");
		Assert.False(BattleScreen.Manager.IsPause());
		Assert.Null(Commands.Find("Btn_OK"));

		BattleScreen.Tap("Btn_Pause");
		BattleScreen.Tap("Btn_Cancel");
		Assert.Equal("ID_MSG_BATTLE_QUIT", BattleScreen.Label("_message"));
		Assert.Equal("ID_UI_NO", BattleScreen.Label("Btn_Cancel"));
		BattleScreen.Tap("Btn_Cancel");
		Assert.Equal("ID_UI_GIVEUP", BattleScreen.Label("Btn_Cancel"));
		Assert.True(BattleScreen.Manager.IsPause());
		BattleScreen.Tap("Btn_OK");
		Assert.False(BattleScreen.Manager.IsPause());
		Assert.NotNull(run.Server.User.Battle);	// nothing reported
	}
}
