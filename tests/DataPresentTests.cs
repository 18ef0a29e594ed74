using System;
using Xunit;
using static GameRun;

// The present box through DataAccessor against the server stand-in.
public class DataPresentTests
{
	static long[] Idx() => Array.ConvertAll(DataManager.user.player.presentList, p => p.idx);

	[Fact]
	public void ReceiveMovesPresentsIntoItemsCardsAndStones()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		Assert.Equal(DP_RESULT.OK, Call(acc.getPresentList));
		Assert.Equal(new long[] { 1, 2, 3 }, Idx());
		var p = DataManager.user.player;
		int potions = p.item[1], cards = p.card.Length, stones = p.soulStone;

		// Two at once: 2 potions and the card of Ren (id 6), gathered into one reward list.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.receivePresent(cb, new long[] { 2, 3 })));
		p = DataManager.user.player;
		Assert.Equal(potions + 2, p.item[1]);
		Assert.Equal(cards + 1, p.card.Length);
		Assert.Equal(6, p.card[cards].ID);
		Assert.Contains(6, p.ownedCard);
		Assert.Equal(1, SeqReward.GetCardListNum());
		Assert.Equal(new long[] { 1 }, Idx());
		Assert.Equal(1, p.presentCnt);

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.receivePresent(cb, new long[] { 1 })));
		Assert.Equal(stones + 5, DataManager.user.player.soulStone);
		Assert.Empty(Idx());
	}
}
