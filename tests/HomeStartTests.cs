using Xunit;

// start: the game logs in, loads the master data and shows the home screen.
public class HomeStartTests
{
	[Fact]
	public void StartShowsTheHome()
	{
		using var run = new GameRun();
		HomeScreen.Start(run);
		string screen = Commands.Screen();
		Assert.Contains("label Label_Name: Player", screen);
		Assert.Contains("label Label_Rank: Rank 5", screen);
		Assert.Contains("label Label_Stone: Stone 10", screen);
		Assert.Contains("label _homeName: Kingdom of Aster", screen);
		Assert.Contains("label _areaName: Green Plains", screen);
		Assert.Contains("button Btn_Party_0", screen);
	}
}
