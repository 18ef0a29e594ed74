using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stone shop over the lottery, from the Shop button and from the page's purchase link: the store's packs are listed; a
// pack the store has not been paid for is not bought, and the stones stay as they were.
public class LotteryShopTests
{
	[Fact]
	public void AnUnpaidPurchaseLeavesTheStones()
	{
		using var run = new GameRun();
		((Dictionary<string, object>)run.Server.Master.Game["global"])["purchase"] = true;
		run.Start();
		LotteryScreen.Open();
		LotteryScreen.Tap("Btn_Shop");
		Assert.False(WebViewObject.Current.GetVisibility());
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_stone_5") != null));
		LotteryScreen.Tap("Btn_stone_5");
		EngineDriver.Step(30);
		Assert.Equal(PurchaseDelegate.ePurchaseStatus.FAILED, PurchaseDelegate.Status);
		Assert.Equal("ID_MSG_PURCHASE_CANCEL", LotteryScreen.Label("_message"));
		Assert.Equal(10, DataManager.user.player.soulStone);
		Assert.Equal(10, run.Server.User.Stone);
		LotteryScreen.Tap("Btn_ShopClose");
		LotteryScreen.Page("/web/gacha");

		LotteryScreen.Web("Buy soul stones");
		LotteryScreen.Tap("Btn_OK");
		Assert.NotNull(Commands.Find("Btn_stone_60"));
	}
}
