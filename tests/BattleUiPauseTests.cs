using Xunit;

// The pause button's dialog: continue goes on with the battle; give up asks again: "no" there brings back the
// pause dialog, the battle still paused; "yes" reports the loss and leaves the battle.
public class BattleUiPauseTests
{
	[Fact]
	public void PauseContinuesOrGivesUpAfterAsking()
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
		Assert.NotNull(run.Server.User.Battle);	// nothing reported

		// give up, yes: the loss goes to the server, and the dialog that follows leads back to the map
		BattleScreen.Tap("Btn_Cancel");
		BattleScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => run.Server.User.Battle == null && Commands.Find("_message") != null && BattleScreen.Label("_message") == "ID_MSG_STRONG_PARTY_ARCANA"));
		BattleScreen.Tap("Btn_OK");
		HomeScreen.Reaches("Map");
		Assert.Equal(1f, UnityEngine.Time.timeScale);
	}
}
