using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;
using static GameRun;

// banners: the server's banner list becomes the top banners; a tap goes where the banner says.
public class HomeBannerTests
{
	// The banners' picture names, top down.
	static List<string> Banners()
	{
		var names = new List<string>();
		// D3 pads the number to three digits, so 1 becomes "001". The walk stops at the first
		// number with no object.
		for (int i = 1; Commands.Find(string.Format("{0:D3}_TopBannerItem", i)) is GameObject b; i++)
		{
			Transform name = b.transform.Find("_name");
			// A banner with no _name child is read from its _questName label, which is why a quest
			// name such as "Serpent's Tide" shows up in the list.
			names.Add(name != null ? name.GetComponent<UILabel>().text : b.transform.Find("_questName").GetComponent<UILabel>().text);
		}
		return names;
	}

	/// <summary>
	/// Index 0 maps to "001_TopBannerItem". A picture that is not in the list gives -1 + 1 = 0,
	/// which maps to "000_TopBannerItem", a name no banner has.
	/// </summary>
	static string BannerNamed(string picture) => string.Format("{0:D3}_TopBannerItem", Banners().IndexOf(picture) + 1);

	[Fact]
	public void TheServersBannersBecomeTheTopBannersAndATapGoesWhereTheBannerSays()
	{
		using var run = new GameRun();
		var list = (List<object>)run.Server.Events["banners"];
		list.Add(D("type", 3, "name", "banner_other_screen", "target", 1, "start", 0, "end", 0));	// for another screen
		list.Add(D("type", 12, "name", "banner_raid", "target", 0, "start", 0, "end", 0));			// the raid has ended
		// The raid ended an hour ago.
		run.Server.Master.Game["raid"] = D("event_start", Server.Now - 7200, "event_end", Server.Now - 3600);
		HomeScreen.Start(run);
		Assert.True(GameRun.Frames(() => Banners().Count > 0));
		// Neither added banner is in the list, and the order is the screen's top-down order.
		Assert.Equal(new[] { "banner_info_01", "banner_gacha_01", "Serpent's Tide", "banner_SpecialQuest_01" }, Banners());

		HomeScreen.Tap(BannerNamed("banner_info_01"));
		Assert.Equal("【Information】", HomeScreen.Label("_header"));
		HomeScreen.Tap("Btn_Close");
		// Ten frames give the web panel time to close.
		EngineDriver.Step(10);
		Assert.Null(Commands.Find("Panel_Web"));

		// the special quest: its area with the quests of its place
		HomeScreen.Tap(BannerNamed("banner_SpecialQuest_01"));
		Assert.Equal("Green Plains", HomeScreen.Label("Label_AreaName"));
		Assert.Equal("Forest", HomeScreen.Label("_placeName"));

		HomeScreen.Tap("Btn_Back");
		// Going back rebuilds the home, so the test waits for the Update state and all 4 banners
		// before the next tap.
		Assert.True(GameRun.Frames(() => HomeScreen.Home.GetCurrentState() == PanelHome.HomeState.Update && Banners().Count == 4));
		HomeScreen.Tap(BannerNamed("banner_gacha_01"));
		HomeScreen.Reaches("Lottery");
	}

	[Fact]
	public void ACoverEventThatCantBeLoadedLeavesTheHomeWorking()
	{
		using var run = new GameRun();
		run.Server.Master.Game["cover"] = D("area_id", 1, "event_start", Server.Now - 60, "event_end", Server.Now + 3600,
			"dist_start", Server.Now - 60, "dist_end", Server.Now + 7200, "normal_fever", 1.0);
		// Every /event/data request gets an error reply, while the cover event itself is live in
		// the master data.
		run.Server.Add("/event/data", r => Server.Reply(Codes.ERR_UNKNOWN));
		HomeScreen.Start(run);
		Assert.True(GameRun.Frames(() => Banners().Contains("banner_travel_event_01")));

		HomeScreen.Tap(BannerNamed("banner_travel_event_01"));
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Error") != null), "no error shown");
		HomeScreen.Tap("Btn_OK");
		Assert.Equal(PanelHome.HomeState.Update, HomeScreen.Home.GetCurrentState());
		// After the error, the home still follows the data: a new present count shows in the badge
		// within two frames.
		DataManager.user.player.presentCnt = 7;
		EngineDriver.Step(2);
		Assert.Equal("7", HomeScreen.Label("_presentNum"));
	}
}
