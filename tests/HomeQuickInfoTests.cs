/*
 * Drives quick info through the home screen: the missions button opens it on the mission tab, the
 * player tab replaces the mission panel with the player's numbers, and Btn_Close or a second tap
 * on the player-data shortcut closes it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// quick info: the mission and player-data tabs open and close.
public class HomeQuickInfoTests
{
	[Fact]
	public void TheMissionAndPlayerDataTabsOpenAndClose()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		Assert.Null(Commands.Find("Tab_PlayerInfo"));

		HomeScreen.Tap("Btn_Missions");
		string screen = Commands.Screen();
		Assert.Contains("label Name: First Steps", screen);
		Assert.Contains("label Progress: 1/1", screen);
		// Num_Stone appears only once the player tab is shown, so its absence means the mission
		// tab is the one open.
		Assert.Null(Commands.Find("Num_Stone"));

		HomeScreen.Tap("Tab_PlayerInfo");
		// The two tabs never show together: once the player tab is open, the mission panel is
		// gone.
		Assert.Null(Commands.Find("Panel_MissionNormal"));
		Assert.Equal("10", HomeScreen.Label("Num_Stone"));
		Assert.Equal("6/50", HomeScreen.Label("Num_Card"));
		Assert.Equal("70", HomeScreen.Label("Num_RestExp"));	// 100 - 30

		HomeScreen.Tap("Btn_Close");
		Assert.True(GameRun.Frames(() => Commands.Find("Tab_PlayerInfo") == null), "quick info did not close");
		// Closing must also clear the static onShow flag.
		Assert.False(PanelQuickInfo.onShow);

		// the player-data shortcut opens that tab, and again closes it
		HomeScreen.Tap("Btn_PlayerData");
		Assert.Equal("10", HomeScreen.Label("Num_Stone"));
		HomeScreen.Tap("Btn_PlayerData");
		Assert.True(GameRun.Frames(() => Commands.Find("Num_Stone") == null));
	}
}
