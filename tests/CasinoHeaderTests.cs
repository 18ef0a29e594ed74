using Xunit;

// The casino header (CasinoState): the user's casino tickets; the info button opens the time-attack page once, and its
// close button closes it.
public class CasinoHeaderTests
{
	[Fact]
	public void TheHeaderShowsTheTicketsAndOpensTheTimeAttackPage()
	{
		using var run = new GameRun();
		CasinoScreen.Open(run);
		CasinoScreen.Has("label _tickeNumLabel: 2枚");

		Assert.Equal("tapped Btn_Info", Commands.Run("tap Btn_Info"));
		Commands.Run("tap Btn_Info");	// a second tap while the page is open opens nothing more
		Assert.True(GameRun.Frames(() => WebViewObject.Current != null && WebViewObject.Current.Html != null));
		Assert.EndsWith("/web/time_attack", WebViewObject.Current.Url);
		Assert.Single(UnityEngine.Object.FindObjectsOfType<PanelWebDialog>());

		Commands.Run("tap Btn_Close");
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Web") == null));
		Assert.True(DataManager.session.newsShown);
		Assert.Equal("tapped Btn_Info", Commands.Run("tap Btn_Info"));	// opens again
	}

	// No tickets read as a count too.
	[Fact]
	public void NoTicketsShowAsACount()
	{
		using var run = new GameRun();
		run.Server.User.AddItem((int)ItemCode.TICKET_03, -2);	// the user's two tickets spent
		CasinoScreen.Open(run);
		CasinoScreen.Has("label _tickeNumLabel: 0枚");
	}
}
