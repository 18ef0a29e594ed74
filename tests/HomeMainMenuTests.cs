using UnityEngine;
using Xunit;

// main menu: a button changes to its sequence; the gacha-point and friend-request badges follow the user's data.
public class HomeMainMenuTests
{
	[Fact]
	public void AButtonChangesToItsSequence()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		string[] sequences = { "Party", "Compose" };	// one with a screen, one whose scene is empty
		for (int i = 0; i < sequences.Length; i++)
		{
			HomeScreen.Tap("Btn_MenuTab");
			HomeScreen.Tap("Btn_" + (PanelMainMenu.MainMenuType)i + "_" + i);
			HomeScreen.Reaches(sequences[i]);
			SequenceManager.ChangeSequence("Map");
			HomeScreen.Reaches("Map");
			Assert.True(GameRun.Frames(() => HomeScreen.Home != null && HomeScreen.Home.GetCurrentState() == PanelHome.HomeState.Update));
		}
	}

	[Fact]
	public void TheBadgesFollowTheUsersData()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		Assert.Equal("10", HomeScreen.Label("_lotteryNum"));	// 100 points, 10 a draw
		Assert.Null(Commands.Find("_friendReqNum"));

		DataManager.user.player.gachaPt = 9;
		DataManager.user.offeredCount = new FriendOfferedCount { cnt = 3 };
		EngineDriver.Step(1);
		Assert.Null(Commands.Find("_lotteryNum"));
		Assert.Equal("3", HomeScreen.Label("_friendReqNum"));

		DataManager.user.player.gachaPt = 500;
		DataManager.user.offeredCount.cnt = 120;
		EngineDriver.Step(1);
		Assert.Equal("10+", HomeScreen.Label("_lotteryNum"));
		Assert.Equal("99+", HomeScreen.Label("_friendReqNum"));

		DataManager.user.offeredCount.cnt = 0;
		EngineDriver.Step(1);
		Assert.Null(Commands.Find("_friendReqNum"));
	}
}
