using UnityEngine;
using Xunit;

// The bars: the bar list opens over the hidden page and closes again; a bar loads its page, the top button the general
// one, reload loads the page again. The greeting plays on the first visit from the map only.
public class LotteryBarTests
{
	static bool PageShown => WebViewObject.Current.GetVisibility();

	[Fact]
	public void BarListTopReloadAndTheGreetingOnce()
	{
		using var run = new GameRun();
		run.Start();
		LotteryScreen.Open();
		Assert.Equal("Btn_GachaTop (disabled)", Line("Btn_GachaTop"));

		LotteryScreen.Tap("Btn_SelectBar");
		Assert.NotNull(Commands.Find("Bar_3_4"));
		Assert.False(PageShown);
		LotteryScreen.Tap("Btn_CloseBar");
		Assert.Null(Commands.Find("Bar_3_4"));
		Assert.True(PageShown);

		LotteryScreen.Tap("Btn_SelectBar");
		LotteryScreen.Tap("Bar_3_4");
		LotteryScreen.Page("/web/gacha?area=3&place=4");
		Assert.Null(Commands.Find("Bar_3_4"));
		Assert.Equal("Btn_GachaTop", Line("Btn_GachaTop"));
		LotteryScreen.Tap("Btn_GachaTop");
		LotteryScreen.Page("/web/gacha");

		WebViewer viewer = Commands.Find("WebViewObject").GetComponent<WebViewer>();
		string html = WebViewObject.Current.Html;
		Assert.Equal("tapped Btn_Reload", Commands.Run("tap Btn_Reload"));
		Assert.False(viewer._finishLoad);	// before a frame lets the new page arrive
		LotteryScreen.Page("/web/gacha");
		Assert.NotSame(html, WebViewObject.Current.Html);

		LotteryScreen.Tap("Btn_Back");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Map"));
		LotteryScreen.Open(false);	// no greeting the second time
		Assert.Null(Commands.Find("Panel_Event"));
	}

	// A bar's banner opens that bar's page, whichever place the map shows.
	[Fact]
	public void TheBannersBarIsShown()
	{
		using var run = new GameRun();
		run.Start();
		SeqMap._currentAreaID = 3;
		SeqMap._currentTownID = 3;
		SeqLottery.SetAreaPlaceMode(1, 2);	// as the home's gacha banner does
		SequenceManager.ChangeSequence("Lottery");
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Event") != null));
		LotteryScreen.Tap("Panel_Event");
		LotteryScreen.Page("/web/gacha?area=1&place=2");
	}

	static string Line(string button)
	{
		foreach (string l in Commands.Screen().Split('\n')) if (l.Trim().StartsWith("button " + button)) return l.Trim().Substring(7);
		return null;
	}
}
