using System.Collections.Generic;
using Xunit;
using static GameRun;

// Quests, raids and missions through DataAccessor against the server stand-in.
public class DataQuestTests
{

	/// <summary>
	/// battleResult's callback takes a result and a daBattleEarning. The helper packs both into one
	/// tuple so that Wait can hold them and the test can read the earnings.
	/// </summary>
	static (DP_RESULT res, daBattleEarning earn) Result(System.Action<System.Action<DP_RESULT, daBattleEarning>> call) =>
		GameRun.Wait<(DP_RESULT, daBattleEarning)>(cb => call((r, e) => cb((r, e))));

	[Fact]
	public void AQuestIsEnteredFoughtAndRewarded()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		var p = DataManager.user.player;
		Assert.Equal(DP_RESULT.OK, Call(acc.getHelperList));
		Assert.Equal(3, DataManager.battle.helper.Length);	// the friend first, then the other users
		Assert.Equal(2001, DataManager.battle.helper[0].uid);

		// The 80 read here as the route treasure is added to the money after the win, along with
		// the 200 gold.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.getTreasure(cb, QuestType.Main, 3)));
		Assert.Equal(80, DataManager.map.lastRouteTreasure.val);
		// Entering quest 3 with helper 2001 leaves 15 stamina; the AP test below starts from 20,
		// so this entry costs 5.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.questEntry(cb, QuestType.Main, 3, 2001)));
		Assert.Equal(15, DataManager.user.player.staminaNow);
		Assert.Equal(3, DataManager.battle.id);
		Assert.Equal(3, BattleDataManager.GetEnemyList()[0].enemy.Length);
		Assert.Equal(DP_RESULT.OK, Call(acc.battleReady));
		// Paying for the continue with stones leaves 9, and the continue is counted in quest 3's
		// record checked after the result.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.battleContinue(cb, 3, -1, ITEMUSE_TYPE.USE_STONE)));
		Assert.Equal(9, DataManager.user.player.soulStone);

		int money = DataManager.user.player.money, cards = DataManager.user.player.card.Length;
		// This is the long form of battleResult. The short form with three arguments is used for
		// the loss below.
		var won = Result(cb => acc.battleResult(cb, BattleResult.WIN, "1.50", true, false, "", 1234));
		Assert.Equal(DP_RESULT.OK, won.res);
		Assert.Equal(money + 200 + 80, DataManager.user.player.money);		// gold and the gold drop
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);		// the quest reward: a card
		// Card index 1 stands at level 6 after the exp from the win.
		Assert.Equal(6, DataManager.user.player.GetCardInfoByIndex(1).lv);
		Assert.Equal(1, DataManager.quest.findCurrent(3).continue_count);
		// The level's exp left to go (70 - 20), not next_exp less the total exp.
		Assert.Equal(50, won.earn.chara[0].expToNext);

		// The short form reports a loss: the run of clears ends.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.questEntry(cb, QuestType.Main, 3, 0)));
		// The entry is repeated first, because a result needs a battle that has been entered.
		Assert.Equal(DP_RESULT.OK, Result(cb => acc.battleResult(cb, BattleResult.LOSE, "", 900)).res);
		Assert.Equal(0, DataManager.quest.findCurrent(3).continue_count);
	}

	// The helper list is kept until its validtime: a second call is answered at once, nothing is sent.
	[Fact]
	public void TheHelperListIsCached()
	{
		using var run = new GameRun();
		run.Start();
		Assert.Equal(DP_RESULT.OK, Call(DataManager.accessor.getHelperList));
		// Cached needs the successful fetch above in the same run; it fails unless
		// ERR_API_NOT_MODIFIED comes back before the call returns.
		GameRun.Cached(DataManager.accessor.getHelperList);
	}

	// An entry whose reply has no enemy sets fails and starts no battle (both entries).
	[Fact]
	public void AFailedEntryStartsNoBattle()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		((Dictionary<string, object>)run.Server.Master.Battles["1"]).Remove("eneset");
		((Dictionary<string, object>)run.Server.Master.Battles["raid201"]).Remove("eneset");
		// Both edited battles lack eneset. Quest 1 uses battle "1" and the raid uses "raid201".
		Assert.Equal(DP_RESULT.ERR_BATTLE_ENTRY_FAILURE, Call(cb => acc.questEntry(cb, QuestType.Main, 1, 0)));
		// A failed entry leaves lastPlayedQuest null, so no quest is recorded as played.
		Assert.Null(DataManager.quest.lastPlayedQuest);
		Assert.Equal(DP_RESULT.ERR_BATTLE_ENTRY_FAILURE, Call(cb => acc.raidEntry(cb, 1, 1, 0, 0)));
	}

	// An AP (stamina) reward refills stamina and leaves the money as it is; at the top level no exp is left to go.
	[Fact]
	public void TheResultShowsMoneyAndExpAsTheyAre()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		// next_exp of 0 marks the top level, so expToNext must come out as 0 rather than a
		// negative number.
		run.Server.User.Player["next_exp"] = 0;	// the top level
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.questEntry(cb, QuestType.Main, 2, 0)));
		var won = Result(cb => acc.battleResult(cb, BattleResult.WIN, "", 1000));
		Assert.Equal(DP_RESULT.OK, won.res);
		Assert.Equal(20 - 4 + 5, DataManager.user.player.staminaNow);		// quest 2 gives 5 AP
		// nowMoney is the player's money after the result, unchanged by the stamina reward.
		Assert.Equal(DataManager.user.player.money, won.earn.nowMoney);
		Assert.Equal(0, won.earn.expToNext);
	}

	[Fact]
	public void DramasOfAQuestAndAnEvent()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.questEntry(cb, QuestType.Main, 1, 0)));
		// Entering quest 1 sets the flag that tells the battle an opening drama exists.
		Assert.True(DataManager.battle.hasOpeningDrama);
		// Only the list is taken from the tuple; it must hold exactly one drama, at chapter 0.
		var list = GameRun.Wait<(DP_RESULT, List<daDrama>)>(cb => acc.getDramaData((r, l) => cb((r, l)), 1)).Item2;
		Assert.Equal(0, Assert.Single(list).chapter);
		var ending = GameRun.Wait<(DP_RESULT res, daDrama drama)>(cb => acc.getCoverDrama((r, d) => cb((r, d)), 1, 1));
		Assert.Equal(DP_RESULT.OK, ending.res);
		Assert.True(ending.drama.isExecutable());
	}

	[Fact]
	public void ARaidBossIsFoughtDownAndItsDefeatRewarded()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.updateRaidInfo));
		var boss = Assert.Single(DataManager.raid.raidEventList);
		Assert.Equal("Red Dragon", boss.boss_param.name);
		Assert.Equal(1, DataManager.raid.numBoss);

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.raidEntry(cb, 1, 1, 0, 0)));
		// Entering the raid leaves powerNow at 2.
		Assert.Equal(2, DataManager.user.player.powerNow);
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.callRaidRescue(cb, 1, new[] { 2001 })));
		// The test sets the boss and the damage as the battle would. battleResult reads them, and
		// the 30000 comes back as the defeat's point.
		DataManager.raid.execCurrent = boss;
		DataManager.battle.raidDamage = 30000;
		Assert.Equal(DP_RESULT.OK, Result(cb => acc.battleResult(cb, BattleResult.WIN, "", 3000)).res);
		Assert.Equal(30000, DataManager.raid.defeatInfo.point);

		int stones = DataManager.user.player.soulStone;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.setRaidRecord(cb, 1)));
		// Recording the defeat adds 3 stones and removes the boss from raidEventList.
		Assert.Equal(stones + 3, DataManager.user.player.soulStone);
		Assert.Empty(DataManager.raid.raidEventList);
	}

	[Fact]
	public void MissionRewardsReachTheUser()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		((Dictionary<string, object>)run.Server.User.Missions[0])["status"] = 2;	// mission 1 cleared
		int stones = DataManager.user.player.soulStone, money = DataManager.user.player.money;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.setMissionRecord(cb, 1)));
		Assert.Equal(stones + 2, DataManager.user.player.soulStone);
		// The limit time is one hour past the server's clock, so the repeat mission has not run
		// out.
		int term = DataManager.getServerTime() + 3600;
		run.Server.User.RepeatMissions["101"] = new Dictionary<string, object> { ["status"] = 2, ["crnt"] = 3, ["limit_time"] = term };
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.setRepeatMissionRecord(cb, 101, 0, 3, term)));
		Assert.Equal(money + 500, DataManager.user.player.money);
	}
}
