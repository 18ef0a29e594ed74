using UnityEngine;
using Xunit;

// Pause and the battle speed: the pause stops the battle's clock and its fighters, going on restores the chosen speed;
// the fast button doubles it and back.
public class BattleSpeedTests
{
	[Fact]
	public void PauseStopsTheBattleAndSpeedIsKept()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run);
		BattleManager bm = BattleScreen.Manager;
		BattleScreen.Tap("Btn_Fast");
		Assert.Equal(2f, bm.GetBattleSpeed());
		Assert.Equal(2f, Time.timeScale);

		BattleScreen.Tap("Btn_Pause");
		Assert.True(bm.IsPause());
		Assert.Equal(0f, Time.timeScale);
		float t = bm.GetBattleTime();
		Vector3 pos = Commands.Find("Chara_0").transform.position;
		EngineDriver.Step(60);
		Assert.Equal(t, bm.GetBattleTime());
		Assert.Equal(pos, Commands.Find("Chara_0").transform.position);

		// going on: the fast speed again
		BattleScreen.Tap("Btn_OK");
		Assert.False(bm.IsPause());
		Assert.Equal(2f, Time.timeScale);
		Assert.True(bm.GetBattleTime() > t);
		// the battle's clock runs twice as fast as at 1x
		t = bm.GetBattleTime();
		EngineDriver.Step(60);
		float fast = bm.GetBattleTime() - t;
		BattleScreen.Tap("Btn_Fast");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(DataManager.battle.fastPlay);
		t = bm.GetBattleTime();
		EngineDriver.Step(60);
		Assert.InRange(fast / (bm.GetBattleTime() - t), 1.8f, 2.2f);
	}
}
