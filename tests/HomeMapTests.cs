using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameRun;

// home map: choosing a world and an area; the last world is saved and chosen again at the next start.
public class HomeMapTests
{
	// A second world with an open area and one above the player's rank.
	static void AddWorld(GameRun run)
	{
		var map = run.Server.Master.Tables["worldinfo"];
		((List<object>)map["world"]).Add(D("worldId", 2, "name", "Isle of Mist"));
		((List<object>)map["area"]).Add(D("areaId", 5, "worldId", 2, "name", "Foggy Shore", "rank", 1, "open", 0));
		((List<object>)map["area"]).Add(D("areaId", 6, "worldId", 2, "name", "Sky Tower", "rank", 50, "open", 0));
		((List<object>)map["place"]).Add(D("placeId", 9, "areaId", 5, "name", "Old Pier", "battleBg", 1, "gacha", 0, "quests", new List<object>()));
		run.Server.User.Places.Add(D("areaId", 5, "enable", true));
		run.Server.User.Places.Add(D("areaId", 5, "placeId", 9, "enable", true));
	}

	[Fact]
	public void AWorldAndAnAreaAreChosenAndTheWorldIsKeptForTheNextStart()
	{
		using var run = new GameRun();
		AddWorld(run);
		HomeScreen.Start(run);
		Assert.Equal("Kingdom of Aster", HomeScreen.Label("_homeName"));

		HomeScreen.Tap("Btn_WorldList");
		Assert.True(HomeScreen.Home.IsHomeSelectIn());
		HomeScreen.Tap("World_02");
		Assert.True(GameRun.Frames(() => HomeScreen.Home.GetCurrentState() == PanelHome.HomeState.Update));
		Assert.Equal("Isle of Mist", HomeScreen.Label("_homeName"));
		Assert.False(HomeScreen.Home.IsHomeSelectIn());
		Assert.NotNull(Commands.Find("AreaIcon_0005"));
		Assert.Null(Commands.Find("AreaIcon_0001"));

		// an area above the player's rank is refused with a dialog
		HomeScreen.Tap("AreaIcon_0006");
		Assert.Contains("label _message: ID_DESC_SELECT_AREA", Commands.Screen());
		HomeScreen.Tap("Btn_OK");
		Assert.Equal(PanelHome.HomeState.Update, HomeScreen.Home.GetCurrentState());

		HomeScreen.Tap("AreaIcon_0005");
		Assert.Equal("Foggy Shore", HomeScreen.Label("Label_AreaName"));
		Assert.Equal("Old Pier", HomeScreen.Label("Place_0009"));
		Assert.Equal(5, SeqMap._currentAreaID);
		Assert.Equal(2, PlayerPrefs.GetInt("WorldId" + TalrorixPlugin.PlayerPref));

		// the next start of the program (its statics are new)
		SeqMap._currentWorldID = 0;
		HomeScreen.Start(run);
		Assert.Equal("Isle of Mist", HomeScreen.Label("_homeName"));
	}
}
