using System.Collections.Generic;
using Xunit;

// A raid boss battle with a short time limit: the clock runs out, the enemies run away, the time-up goes to the server
// (battleResult TIMEUP, the damage done comes off the boss) and the result leads back to the map.
public class BattleTimeUpTests
{
	[Fact]
	public void ARaidBattleEndsWhenItsTimeIsUp()
	{
		using var run = new GameRun();
		((Dictionary<string, object>)((Dictionary<string, object>)run.Server.Master.Battles["raid201"])["rule"])["timelimit"] = 4;
		HomeScreen.Start(run);
		// the raid town has no screen in this build: its list, the boss picked and the entry as the game makes them
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(cb => DataManager.accessor.updateRaidInfo(cb)));
		DataManager.raid.execCurrent = DataManager.raid.raidEventList[0];
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(cb => DataManager.accessor.raidEntry(cb, 1, 1, 0, 0)));
		SequenceManager.ChangeSequence("Battle");
		HomeScreen.Reaches("Battle");
		Assert.True(GameRun.Frames(() => BattleScreen.Manager != null && BattleScreen.Manager.GetBattleSequence() == BattleManager.eBattleSeq.Battle));
		BattleManager bm = BattleScreen.Manager;
		Assert.False(bm.IsTimeUp());

		Assert.True(GameRun.Frames(() => bm.GetBattleSequence() == BattleManager.eBattleSeq.ResultTimeUp, 3000), "no time-up");
		Assert.True(bm.IsTimeUp());
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 3000), "no result ");
		Assert.Null(run.Server.User.Battle);
		var boss = (Dictionary<string, object>)((List<object>)run.Server.User.Raids)[0];
		Assert.Equal(6000 - DataManager.battle.raidDamage, System.Convert.ToInt32(boss["hp"]));
		BattleScreen.Tap("Btn_ResultNext");
		HomeScreen.Reaches("Map");
	}
}
