using UnityEngine;
using Xunit;

// The fortune-ring exchange page: an item comes with a notice and the page stays; a card is drawn through "token", shown
// on the reward screen (its name, rarity, NEW), then the map.
public class LotteryTokenTests
{
	[Fact]
	public void ExchangeRingsForAnItemThenACard()
	{
		using var run = new GameRun();
		run.Server.User.Cards.Remove(run.Server.User.Card(6));	// Ren not yet had: NEW
		run.Server.User.OwnedCards.RemoveAll(id => System.Convert.ToInt32(id) == 6);
		run.Server.User.Player["clientFlag"] = (int)USER_FLAGS.READ_FORTUNE_RING;
		run.Server.User.AddItem(13, 3);	// 6 rings: two exchanges of 3
		int cards = run.Server.User.Cards.Count, tickets = run.Server.User.Item(7);
		run.Start();
		LotteryScreen.Open();
		LotteryScreen.Tap("Btn_Ring");
		LotteryScreen.Page("/web/token");

		LotteryScreen.Web("Gacha Ticket for 3 fortune rings");
		LotteryScreen.Tap("Btn_OK");	// Yes
		Assert.True(GameRun.Frames(() => Commands.Find("_message") != null && LotteryScreen.Label("_message") == "ID_UI_EXCHANGE_TO_ITEM"));
		LotteryScreen.Tap("Btn_OK");
		LotteryScreen.Page("/web/token");
		Assert.Equal(tickets + 1, DataManager.user.player.item[7]);
		Assert.Equal(3, DataManager.user.player.item[13]);
		Assert.Equal("3ID_UI_COUNT", LotteryScreen.Label("FortuneRing"));

		LotteryScreen.Web("Ren for 3 fortune rings");
		LotteryScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Reward"));
		Assert.Equal(0, run.Server.User.Item(13));
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(1, SeqReward.GetCardListNum());
		Assert.False(SeqReward._isLottery);
		Assert.True(GameRun.Frames(() => Commands.Find("Card_0") != null));
		Assert.Equal("Ren ★★★★ NEW", LotteryScreen.Label("Card_0"));
		LotteryScreen.Tap("Btn_Next");
		HomeScreen.Reaches("Map");
	}
}
