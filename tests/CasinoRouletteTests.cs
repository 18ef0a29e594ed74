using UnityEngine;
using Xunit;

// The roulette after a won time attack (SeqCasino, CasinoManager_Roulette on "Roulette"): it stops on the slot that the
// server chose, shows that reward and goes on to the scene that the battle chose. The battle is not in the build yet:
// the test wins the time attack through DataAccessor.battleResult and starts the casino as BattleManager.NextScene does.
public class CasinoRouletteTests
{
	static void WinTimeAttack(int playTime, string nextScene)
	{
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(cb => acc.questEntry(cb, QuestType.Other, 5, 0)));
		Assert.Equal(DP_RESULT.OK, GameRun.Wait<DP_RESULT>(cb => acc.battleResult((r, e) => cb(r), BattleResult.WIN, "", playTime)));
		// BattleManager.cs:455-511
		QuestDigest digestQuest = DataManager.quest.findDigest(DataManager.casino.getResultQuestID());
		SeqCasino.NextSceneName = nextScene;
		SeqCasino.CasinoScene = "Roulette";
		SeqCasino.CurrentQuest = digestQuest;
		SeqCasino.HitRewardIdx = DataManager.casino.getResultHitIndex();
		SeqCasino.RouletteType = DataManager.casino.getResultRouletteType();
		SeqCasino.RoulettePayOut = DataManager.casino.getCasinoPayOut();
		SeqCasino.ValueUpRate = DataManager.casino.getValueUpRate();
		int type = DataManager.casino.getResultRouletteType();
		int[] payOut = DataManager.casino.getCasinoPayOut();
		RewardData[] slots = type == 1 ? digestQuest.casino_reward.gold : type == 2 ? digestQuest.casino_reward.silver : digestQuest.casino_reward.copper;
		for (int i = 0; i < slots.Length; i++) slots[i].pay_out = i < payOut.Length ? payOut[i] : 0;
		QuestCurrent.PayOut cur = DataManager.quest.findCurrent(digestQuest.quest_id).casino_pay_out;
		if (cur != null) { if (type == 1) cur.gold = payOut; else if (type == 2) cur.silver = payOut; else cur.copper = payOut; }
		SequenceManager.ChangeSequence("CasinoRoot", TransitionType.FadeWait);
	}

	// The reward popup's item: the server's slot (of the tier reached) as PanelGetItem names it.
	static void RewardShows(RewardData[] tier)
	{
		int hit = DataManager.casino.getResultHitIndex();
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_GetItemOK") != null), "no reward shown");
		Assert.NotNull(Commands.Find("_rewardArrow" + hit));		// the pointer stopped on the server's slot
		RewardData r = tier[hit];
		string name = r.type == TreasureKind.item ? DataManager.item.GetName(r.id) : r.type.ToString();
		Assert.Contains("label _itemName: " + name + " ×" + r.val, Commands.Screen());
		Assert.Equal("tapped Btn_GetItemOK", Commands.Run("tap Btn_GetItemOK"));
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Map"));
		Commands.Run("frames 60");
		Assert.Equal("Map", EngineDriver.CurrentScene);	// and stays there (SeqCasino changed the scene once)
	}

	[Fact]
	public void AFlickSpinsTheWheelToTheServersSlotAndTheRewardShows()
	{
		using var run = new GameRun();
		run.Start();
		WinTimeAttack(2500, "Map");
		Assert.Equal(1, DataManager.casino.getResultRouletteType());	// within gold_time
		Assert.True(GameRun.Frames(() => Commands.Find("SlideBottom") != null), "the flick strips are not shown");
		Transform wheel = Commands.Find("_RouletteRoot").transform;
		Assert.Equal("dragged SlideBottom to SlideLeft", Commands.Run("drag SlideBottom SlideLeft"));
		Commands.Run("frames 3");
		Assert.NotEqual(0f, wheel.localEulerAngles.z);		// turning long before the 5 s that start it alone
		Assert.Null(Commands.Find("SlideBottom"));
		RewardShows(DataManager.quest.findDigest(5).casino_reward.gold);
	}

	[Fact]
	public void SkipStopsTheWheelOnTheServersSlot()
	{
		using var run = new GameRun();
		run.Start();
		WinTimeAttack(4500, "Map");
		Assert.Equal(2, DataManager.casino.getResultRouletteType());	// within silver_time
		Assert.True(GameRun.Frames(() => Commands.Find("SlideBottom") != null));
		Assert.Equal("tapped Btn_Skip", Commands.Run("tap Btn_Skip"));
		RewardShows(DataManager.quest.findDigest(5).casino_reward.silver);
	}
}
