using UnityEngine;
using Xunit;

// the present badge follows the user's present count, and a tap changes to "Present".
public class HomePresentTests
{
	[Fact]
	public void TheBadgeFollowsTheCountAndATapOpensThePresents()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		Assert.Equal(run.Server.User.Presents.Count.ToString(), HomeScreen.Label("_presentNum"));

		DataManager.user.player.presentCnt = 0;
		EngineDriver.Step(1);
		Assert.Null(Commands.Find("_presentNum"));
		Assert.Equal("no active object Btn_Present to tap", Commands.Run("tap Btn_Present"));

		DataManager.user.player.presentCnt = 120;
		EngineDriver.Step(1);
		Assert.Equal("120", HomeScreen.Label("_presentNum"));
		Assert.Equal(15f, Commands.Find("_presentNum").transform.localScale.x);

		// quick info has its own present button while the home's is hidden
		HomeScreen.Tap("Btn_Missions");
		Assert.Null(Commands.Find("Btn_Present"));
		Assert.Equal("120", HomeScreen.Label("_presentNum"));
		HomeScreen.Tap("Btn_InfoPresent");
		HomeScreen.Reaches("Present");

		SequenceManager.ChangeSequence("Map");
		HomeScreen.Reaches("Map");
		Assert.True(GameRun.Frames(() => Commands.Find("_presentNum") != null));
		HomeScreen.Tap("Btn_Present");
		HomeScreen.Reaches("Present");
	}
}
