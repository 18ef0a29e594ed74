using System.Linq;
using UnityEngine;
using Xunit;

// The home screen as a user works it in the tests.
public static class HomeScreen
{
	public static PanelHome Home => Object.FindObjectsOfType<PanelHome>().FirstOrDefault();

	// Starts the game and waits until the world map is up.
	public static void Start(GameRun run)
	{
		run.Start();
		Assert.True(GameRun.Frames(() => Home != null && Home.GetCurrentState() == PanelHome.HomeState.Update), "the world map did not come up");
	}

	public static void Tap(string name)
	{
		Assert.Equal("tapped " + name, Commands.Run("tap " + name));
		EngineDriver.Step(10);
	}

	public static string Label(string name)
	{
		GameObject go = Commands.Find(name);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	// Waits for a change of the scene.
	public static void Reaches(string scene)
	{
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == scene), "did not reach " + scene);
	}
}
