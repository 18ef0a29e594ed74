using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The raid from the home's raid banner: the raid town lists the user's bosses; a boss fought with a short time limit
// runs out of time, the enemies run away, the time-up goes to the server (the damage done comes off the boss) and the
// result leads back to the raid town with the boss's HP left. The town's refusals and a defeated boss's reward.
public class BattleTimeUpTests
{
	static Dictionary<string, object> Boss(GameRun run, int i) => (Dictionary<string, object>)run.Server.User.Raids[i];

	// Starts the game and taps the raid banner.
	static void OpenRaidTown(GameRun run)
	{
		HomeScreen.Start(run);
		string banner = null;
		Assert.True(GameRun.Frames(() => (banner = RaidBanner()) != null), "no raid banner");
		HomeScreen.Tap(banner);
		Assert.True(GameRun.Frames(() => Commands.Find("Raid_1") != null), "no raid town");
	}

	static string RaidBanner()
	{
		for (int i = 1; Commands.Find(string.Format("{0:D3}_TopBannerItem", i)) is GameObject b; i++)
			if (b.transform.Find("_name")?.GetComponent<UILabel>().text == "banner_MajinShurai_01") return b.name;	// a quest banner has no _name
		return null;
	}

	[Fact]
	public void ARaidBattleFromTheBannerEndsWhenItsTimeIsUp()
	{
		using var run = new GameRun();
		((Dictionary<string, object>)((Dictionary<string, object>)run.Server.Master.Battles["raid201"])["rule"])["timelimit"] = 20;
		OpenRaidTown(run);
		Assert.Equal("Red Dragon Lv3 HP 30000", HomeScreen.Label("Raid_1"));
		HomeScreen.Tap("Raid_1");
		HomeScreen.Tap("Btn_PartyStart");
		HomeScreen.Reaches("Battle");
		Assert.True(GameRun.Frames(() => BattleScreen.Manager != null && BattleScreen.Manager.GetBattleSequence() == BattleManager.eBattleSeq.Battle));
		BattleManager bm = BattleScreen.Manager;
		Assert.False(bm.IsTimeUp());
		BattleScreen.Tap("Btn_Auto");
		Assert.Equal(2, System.Convert.ToInt32(run.Server.User.Player["powerNow"]));

		Assert.True(GameRun.Frames(() => bm.GetBattleSequence() == BattleManager.eBattleSeq.ResultTimeUp, 3000), "no time-up");
		Assert.True(bm.IsTimeUp());
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 3000), "no result");
		Assert.Equal("TIME UP", BattleScreen.Label("_txtTitle"));
		Assert.Null(run.Server.User.Battle);
		int left = 30000 - DataManager.battle.raidDamage;
		Assert.True(left < 30000, "no damage");
		Assert.Equal(left, System.Convert.ToInt32(Boss(run, 0)["hp"]));
		BattleScreen.Tap("Btn_ResultNext");
		HomeScreen.Reaches("Map");
		Assert.True(GameRun.Frames(() => HomeScreen.Label("Raid_1") == "Red Dragon Lv3 HP " + left), "the raid town did not come back");
	}

	[Fact]
	public void WithoutSoulTheRecoverySelectOpensAndADefeatedBossGivesItsReward()
	{
		using var run = new GameRun();
		run.Server.User.Player["powerNow"] = 0;
		var defeated = new Dictionary<string, object>(Boss(run, 0));
		defeated["boss_id"] = 2;
		defeated["hp"] = 0;
		run.Server.User.Raids.Add(defeated);
		OpenRaidTown(run);
		Assert.Equal("Red Dragon Lv3 defeated", HomeScreen.Label("Raid_2"));

		HomeScreen.Tap("Raid_1");
		Assert.StartsWith("魂力不足", HomeScreen.Label("_infoMsg"));
		Assert.Null(Commands.Find("Panel_PartyCheck"));
		HomeScreen.Tap("Btn_RecoverClose");

		int stones = DataManager.user.player.soulStone;
		HomeScreen.Tap("Raid_2");
		Assert.True(GameRun.Frames(() => Commands.Find("Raid_2") == null), "the defeated boss is still listed");
		Assert.Equal("Defeat reward: 3 stones\nBoss 201 Lv3 defeated", HomeScreen.Label("_message"));
		Assert.Equal(stones + 3, DataManager.user.player.soulStone);
		Assert.Single(run.Server.User.Raids);
	}
}
