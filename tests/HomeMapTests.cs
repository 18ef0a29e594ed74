using UnityEngine;
using Xunit;
using static GameRun;

// home map: choosing a world and an area; the last world is saved and chosen again at the next start.
public class HomeMapTests
{
	[Fact]
	public void AWorldAndAnAreaAreChosenAndTheWorldIsKeptForTheNextStart()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		Assert.Equal("Kingdom of Aster", HomeScreen.Label("_homeName"));

		HomeScreen.Tap("Btn_WorldList");
		Assert.True(HomeScreen.Home.IsHomeSelectIn());
		HomeScreen.Tap("World_02");
		Assert.True(GameRun.Frames(() => HomeScreen.Home.GetCurrentState() == PanelHome.HomeState.Update));
		Assert.Equal("Isles of Brine", HomeScreen.Label("_homeName"));
		Assert.False(HomeScreen.Home.IsHomeSelectIn());
		Assert.NotNull(Commands.Find("AreaIcon_0005"));
		Assert.Null(Commands.Find("AreaIcon_0001"));

		// an area above the player's rank is refused with a dialog
		HomeScreen.Tap("AreaIcon_0006");
		Assert.Contains("label _message: ID_DESC_SELECT_AREA", Commands.Screen());
		HomeScreen.Tap("Btn_OK");
		Assert.Equal(PanelHome.HomeState.Update, HomeScreen.Home.GetCurrentState());

		HomeScreen.Tap("AreaIcon_0005");
		Assert.Equal("Coral Shore", HomeScreen.Label("Label_AreaName"));
		Assert.Equal("Tide Pools", HomeScreen.Label("Place_0005"));
		Assert.Equal(5, SeqMap._currentAreaID);
		Assert.Equal(2, PlayerPrefs.GetInt("WorldId" + TalrorixPlugin.PlayerPref));

		// the next start of the program (its statics are new)
		SeqMap._currentWorldID = 0;
		HomeScreen.Start(run);
		Assert.Equal("Isles of Brine", HomeScreen.Label("_homeName"));
	}
}
