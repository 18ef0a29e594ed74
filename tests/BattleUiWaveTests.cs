using UnityEngine;
using Xunit;

// The battle screen's wave banner and boss warning, as the waves come in (PanelBattleGUI from EnemyManager).
public class BattleUiWaveTests
{
	[Fact]
	public void WavesAndTheBossAreAnnounced()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run, 4);
		Assert.True(GameRun.Frames(() => BattleScreen.Label("_txtWaveInfo") == "WAVE 1/2"));
		Assert.Null(Commands.Find("_nullBossWarning"));
		BattleScreen.Tap("Btn_Auto");

		// the boss's wave: the banner counts it and the warning shows for 1.5 s
		Assert.True(GameRun.Frames(() => Commands.Find("_nullBossWarning") != null), "no boss warning");
		Assert.Equal("WAVE 2/2", BattleScreen.Label("_txtWaveInfo"));
		float shown = Time.time;
		Assert.True(GameRun.Frames(() => Commands.Find("_nullBossWarning") == null));
		Assert.InRange(Time.time - shown, 1.4f, 1.7f);
	}
}
