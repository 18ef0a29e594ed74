using Xunit;

// Recoveries and item use through DataAccessor against the server stand-in.
public class DataItemTests
{
	static DP_RESULT Call(System.Action<System.Action<DP_RESULT>> call) => GameRun.Wait(call);

	[Fact]
	public void RecoveriesFillTheGaugesForAnItemOrAStone()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		int potions = DataManager.user.player.item[1], stones = DataManager.user.player.soulStone;
		// Full gauges are refused with the codes the item list tells apart.
		Assert.Equal(DP_RESULT.ERR_USER_FULL_STAMINA, Call(cb => acc.recoverAP(cb, ITEMUSE_TYPE.USE_ITEM, 1)));
		Assert.Equal(DP_RESULT.ERR_USER_FULL_POWER, Call(cb => acc.recoverBP(cb, ITEMUSE_TYPE.USE_STONE, 0)));

		run.Server.User.Player["staminaNow"] = 5;
		run.Server.User.Player["powerNow"] = 0;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.recoverAP(cb, ITEMUSE_TYPE.USE_ITEM, 1)));
		Assert.Equal(20, DataManager.user.player.staminaNow);
		Assert.Equal(potions - 1, DataManager.user.player.item[1]);
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.recoverBP(cb, ITEMUSE_TYPE.USE_STONE, 0)));
		Assert.Equal(3, DataManager.user.player.powerNow);
		Assert.Equal(stones - 1, DataManager.user.player.soulStone);
	}

	[Fact]
	public void TheStatueStartsAnExpUpAndTheFeverPotionNeedsAFever()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.useItem(cb, 14, 0)));
		Assert.Equal(0, DataManager.user.player.item[14]);
		Assert.True(DataManager.user.player.onStatueAffect);

		run.Server.User.AddItem(4, 1);	// no cover event runs
		Assert.Equal(DP_RESULT.ERR_ITEM_FEVER_FINISHED, Call(cb => acc.useItem(cb, 4, 1)));
		Assert.Equal(1, run.Server.User.Item(4));
	}
}
