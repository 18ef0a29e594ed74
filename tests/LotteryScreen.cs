using UnityEngine;
using Xunit;

// The lottery screen as a user works it in the tests: entering it, tapping, following the page's links, and what it shows.
public static class LotteryScreen
{
	// The main menu's gacha button; the first visit's greeting (if it shows) is tapped away, then the page loads.
	public static void Open(bool greeting = true)
	{
		Assert.True(GameRun.Frames(() => HomeScreen.Home != null && HomeScreen.Home.GetCurrentState() == PanelHome.HomeState.Update));
		Tap("Btn_MenuTab");
		Tap("Btn_Lottery_2");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Lottery" && Commands.Find(greeting ? "Panel_Event" : "Btn_Back") != null));
		if (greeting) Tap("Panel_Event");
		Page("/web/gacha");
	}

	// Waits until the web view shows the loaded page of that path (and query).
	public static void Page(string path)
	{
		Assert.True(GameRun.Frames(() => {
			GameObject go = Commands.Find("WebViewObject");
			return go != null && go.GetComponent<WebViewer>()._finishLoad && WebViewObject.Current != null
				&& WebViewObject.Current.GetVisibility() && WebViewObject.Current.Url.EndsWith(path);
		}), "page " + path);
		EngineDriver.Step(2);
	}

	public static void Tap(string name)
	{
		Assert.Equal("tapped " + name, Commands.Run("tap " + name));
		EngineDriver.Step(15);
	}

	public static void Web(string link)
	{
		Assert.StartsWith("followed", Commands.Run("web " + link));
		EngineDriver.Step(15);
	}

	public static string Label(string name)
	{
		return Commands.Find(name).GetComponent<UILabel>().text;
	}
}
