using UnityEngine;
using Xunit;

// The roulette after a won time attack (SeqCasino, CasinoManager_Roulette on "Roulette"): from the casino town the time
// attack is entered and won on auto; the battle goes to "CasinoRoot", whose wheel stops on the slot that the server chose,
// shows that reward and goes on to the scene that the battle chose.
public class CasinoRouletteTests
{
	// The time attack from the game's start to the roulette's flick strips; the tier reached.
	static RewardData[] WinTimeAttack(GameRun run)
	{
		run.Server.User.AddItem((int)ItemCode.TICKET_03, 1);
		CasinoScreen.Open(run);
		HomeScreen.Tap("Casino_5");
		HomeScreen.Tap("Btn_NoHelper");
		HomeScreen.Tap("Btn_PartyStart");
		HomeScreen.Reaches("Battle");
		Assert.True(GameRun.Frames(() => BattleManager.Get() != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle));
		HomeScreen.Tap("Btn_Auto");
		HomeScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 6000), "no result");
		HomeScreen.Tap("Btn_ResultNext");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultCasino") != null), "no time-attack result");	// PanelResultCasino
		HomeScreen.Tap("Btn_ResultCasino");
		Assert.True(GameRun.Frames(() => Commands.Find("SlideBottom") != null), "no roulette");
		Assert.Equal("CasinoRoot", EngineDriver.CurrentScene);
		CasinoRewardData cr = DataManager.quest.findDigest(5).casino_reward;
		int tier = DataManager.casino.getResultRouletteType();	// the tier that the server chose
		return tier == 1 ? cr.gold : tier == 2 ? cr.silver : cr.copper;
	}

	// The reward popup's item: the server's slot (of the tier reached) as PanelGetItem names it; then the battle's scene.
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
		RewardData[] tier = WinTimeAttack(run);
		Transform wheel = Commands.Find("_RouletteRoot").transform;
		Assert.Equal("dragged SlideBottom to SlideLeft", Commands.Run("drag SlideBottom SlideLeft"));
		Commands.Run("frames 3");
		Assert.NotEqual(0f, wheel.localRotation.eulerAngles.z);		// turning long before the 5 s that start it alone
		Assert.Null(Commands.Find("SlideBottom"));
		RewardShows(tier);
	}

	[Fact]
	public void SkipStopsTheWheelOnTheServersSlot()
	{
		using var run = new GameRun();
		RewardData[] tier = WinTimeAttack(run);
		Assert.Equal("tapped Btn_Skip", Commands.Run("tap Btn_Skip"));
		RewardShows(tier);
	}
}
