using UnityEngine;
using Xunit;

// The fortune ring button: the first time its explanation shows (and is kept as read on the server) before the exchange
// page; later the page opens at once. The ring banner's way in does the same.
public class LotteryRingTests
{
	[Fact]
	public void TheExplanationShowsOnlyTheFirstTime()
	{
		using var run = new GameRun();
		run.Start();
		LotteryScreen.Open();
		LotteryScreen.Tap("Btn_Ring");
		Assert.Equal("■关于戒指交换所■", LotteryScreen.Label("_title"));
		Assert.False(WebViewObject.Current.GetVisibility());
		LotteryScreen.Tap("Btn_OK");
		LotteryScreen.Page("/web/token");
		Assert.True(GameRun.Frames(() => (System.Convert.ToInt32(run.Server.User.Player["clientFlag"]) & (int)USER_FLAGS.READ_FORTUNE_RING) != 0));
		Assert.False(Commands.Find("Btn_Ring").GetComponent<UIButton>().isEnabled);

		LotteryScreen.Tap("Btn_GachaTop");
		LotteryScreen.Page("/web/gacha");
		LotteryScreen.Tap("Btn_Ring");
		LotteryScreen.Page("/web/token");
		Assert.Null(Commands.Find("_title"));
	}

	[Fact]
	public void TheRingBannerOpensTheExplanationThenThePage()
	{
		using var run = new GameRun();
		run.Start();
		SeqLottery.SetRingMode();	// as the home's ring banner does
		SequenceManager.ChangeSequence("Lottery");
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Event") != null));
		LotteryScreen.Tap("Panel_Event");
		Assert.True(GameRun.Frames(() => Commands.Find("_title") != null));
		Assert.Equal("■关于戒指交换所■", LotteryScreen.Label("_title"));
		LotteryScreen.Tap("Btn_OK");
		LotteryScreen.Page("/web/token");
	}
}
