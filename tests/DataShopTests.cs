using Xunit;
using static GameRun;

// Shop and stones through DataAccessor against the server stand-in.
public class DataShopTests
{

	[Fact]
	public void GoodsListIsCachedAndBuyingSpendsStones()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.checkShopItem));
		Assert.Equal(2, DataManager.shop.list.Length);
		// Within its validtime the list is answered at once: nothing is sent.
		GameRun.Cached(acc.checkShopItem);

		var p = DataManager.user.player;
		int feathers = p.item[3], stones = p.soulStone;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.purchaseShopItem(cb, 2, 2)));	// 2 x (3 feathers for 3 stones)
		Assert.Equal(feathers + 6, DataManager.user.player.item[3]);
		Assert.Equal(stones - 6, DataManager.user.player.soulStone);
		Assert.Equal(run.Server.User.Stone, DataManager.user.player.soulStone);
	}

	// The store stand-in answers unpaid: without the store's receipt no stone is bought; a paid one counts once.
	[Fact]
	public void StonePurchaseNeedsAPaidReceipt()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		int stones = DataManager.user.player.soulStone;
		DP_RESULT Buy(string tid) => Call(cb => acc.stonePurchase(cb, true, tid, PurchasePlugin.GetReceipt(tid), PurchasePlugin.GetSignature(tid)));

		Assert.NotEqual(DP_RESULT.OK, Buy("tx-unpaid"));
		Assert.Equal(stones, DataManager.user.player.soulStone);
		Assert.Equal(stones, run.Server.User.Stone);

		PurchasePlugin.SetPurchaseForTest("tx-paid", "{\"productId\":\"stone_5\"}", "sig");
		run.Server.Receipts.Add("{\"productId\":\"stone_5\"}");	// the store was paid
		Assert.Equal(DP_RESULT.OK, Buy("tx-paid"));
		Assert.Equal(stones + 5, DataManager.user.player.soulStone);
		Assert.Equal(120, DataManager.user.purchaseHistory.month_total);
		Assert.Equal(DP_RESULT.ERR_PURCHASE_ALREADY_INSERTED, Buy("tx-paid"));
		Assert.Equal(stones + 5, run.Server.User.Stone);
	}
}
