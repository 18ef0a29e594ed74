/*
 * Each test starts a fresh GameRun, sends one DataAccessor request through Call, which gives the
 * request a callback and returns its DP_RESULT, and then reads DataManager.user.player to check
 * what the reply changed.
 */
using Xunit;
using static GameRun;

// Card sale, compose, box extension and weapons through DataAccessor against the server stand-in.
public class DataCardTests
{
	[Fact]
	public void ASaleRemovesTheCardsAndAddsTheMoney()
	{
		using var run = new GameRun();
		run.Start();
		var p = DataManager.user.player;
		// The money and card count are read before the sale, so the checks below can expect one
		// card fewer and 100 more money.
		int money = p.money, cards = p.card.Length;
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.sellCard(cb, new long[] { 5 })));
		Assert.Null(DataManager.user.player.GetCardInfoByIndex(5));
		Assert.Equal(cards - 1, DataManager.user.player.card.Length);
		Assert.Equal(money + 100, DataManager.user.player.money);
	}

	[Fact]
	public void ComposeExtendAndWeapon()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		int money = DataManager.user.player.money;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.execCompose(cb, 1, new long[] { 5 }, 0)));	// a reinforce card: 200 exp
		var info = DataManager.user.player.composeInfo;
		// Composing card 5 into card 1 raises card 1 from level 5 to 8, removes card 5 and costs
		// 100 money.
		Assert.Equal(5, info.prev.lv);
		Assert.Equal(8, info.now.lv);
		var card = DataManager.user.player.GetCardInfoByIndex(1);
		Assert.Equal(card.next_exp - card.disp_exp, info.expToNext);
		Assert.Null(DataManager.user.player.GetCardInfoByIndex(5));
		Assert.Equal(money - 100, DataManager.user.player.money);

		int max = DataManager.user.player.cardMax, stones = DataManager.user.player.soulStone;
		Assert.Equal(DP_RESULT.OK, Call(acc.extendCardBox));
		// One box extension adds five card slots for one soul stone.
		Assert.Equal(max + 5, DataManager.user.player.cardMax);
		Assert.Equal(stones - 1, DataManager.user.player.soulStone);

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.changeWeapon(cb, 2, 1)));
		Assert.Equal(1, DataManager.user.player.GetCardInfoByIndex(2).currentWeapon);
	}
}
