using System;
using Xunit;
using static GameRun;

// Cards, parties and the gacha through DataAccessor against the server stand-in.
public class DataCardTests
{

	[Fact]
	public void APartySaveComesBackFromTheServer()
	{
		using var run = new GameRun();
		run.Start();
		var forms = Array.ConvertAll(DataManager.user.player.forms, f => f.DeepCopy());
		forms[0].mainForm = new long[] { 2, 1, -1, -1 };
		forms[0].supMainForm = new long[] { 3, -1, -1, -1 };
		forms[1].mainForm = new long[] { 3, -1, -1, -1 };
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.setParties(cb, 1, forms, new long[] { 3 }, null, "[{\"idx\":1,\"no\":1}]")));
		Assert.True(DataManager.user.player.GetCardInfoByIndex(3).locked);
		Assert.Equal(1, DataManager.user.player.GetCardInfoByIndex(1).currentWeapon);

		DataManager.ClearProgress();	// as a new start: the user comes from the server again
		Assert.Equal(DP_RESULT.OK, Call(DataManager.accessor.updateAllData));
		var p = DataManager.user.player;
		Assert.Equal(new long[] { 2, 1, -1, -1 }, p.forms[0].mainForm);
		Assert.Equal(new long[] { 3, -1, -1, -1 }, p.forms[0].supMainForm);
		Assert.Equal(new long[] { 3, -1, -1, -1 }, p.forms[1].mainForm);
		Assert.Equal(1, p.nowFormIdx);

		// A main party without members is refused.
		forms[1].mainForm = new long[] { -1, -1, -1, -1 };
		Assert.Equal(DP_RESULT.ERR_CARD_NOT_HAVE_CARDS, Call(cb => DataManager.accessor.setParties(cb, 1, forms, null, null, "")));
	}

	[Fact]
	public void ASaleRemovesTheCardsAndAddsTheMoney()
	{
		using var run = new GameRun();
		run.Start();
		var p = DataManager.user.player;
		int money = p.money, cards = p.card.Length;
		Assert.Equal(DP_RESULT.OK, Call(cb => DataManager.accessor.sellCard(cb, new long[] { 5 })));
		Assert.Null(DataManager.user.player.GetCardInfoByIndex(5));
		Assert.Equal(cards - 1, DataManager.user.player.card.Length);
		Assert.Equal(money + 100, DataManager.user.player.money);
		Assert.Equal(DP_RESULT.ERR_NOT_FOUND, Call(cb => DataManager.accessor.sellCard(cb, new long[] { 1 })));	// locked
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
		Assert.Equal(5, info.prev.lv);
		Assert.Equal(8, info.now.lv);
		var card = DataManager.user.player.GetCardInfoByIndex(1);
		Assert.Equal(card.next_exp - card.disp_exp, info.expToNext);
		Assert.Null(DataManager.user.player.GetCardInfoByIndex(5));
		Assert.Equal(money - 100, DataManager.user.player.money);

		int max = DataManager.user.player.cardMax, stones = DataManager.user.player.soulStone;
		Assert.Equal(DP_RESULT.OK, Call(acc.extendCardBox));
		Assert.Equal(max + 5, DataManager.user.player.cardMax);
		Assert.Equal(stones - 1, DataManager.user.player.soulStone);

		Assert.Equal(DP_RESULT.OK, Call(cb => acc.changeWeapon(cb, 2, 1)));
		Assert.Equal(1, DataManager.user.player.GetCardInfoByIndex(2).currentWeapon);
	}

	[Fact]
	public void AGachaPutsTheDrawnCardsIntoTheBox()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		int cards = DataManager.user.player.card.Length;
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.execGacha(cb, "id=1&num=2", "gacha")));	// 2 x 5 stones
		Assert.Equal(cards + 2, DataManager.user.player.card.Length);
		Assert.Equal(2, SeqReward.GetCardListNum());
		Assert.Equal(0, DataManager.user.player.soulStone);
		var drawn = DataManager.user.player.card[cards];
		Assert.Contains(drawn.ID, DataManager.user.player.ownedCard);
		Assert.True(drawn.HP > 0 && drawn.maxlv_now > 1);

		// The fortune-ring exchange: a card comes as a draw does; an item comes with no card.
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.execGacha(cb, "type=card&id=6", "token")));
		Assert.Equal(6, DataManager.user.player.card[cards + 2].ID);
		int tickets = DataManager.user.player.item[7];
		SeqReward.ClearNewCardList();
		run.Server.User.AddItem(13, 3);
		Assert.Equal(DP_RESULT.OK, Call(cb => acc.execGacha(cb, "type=item&id=7", "token")));
		Assert.Equal(tickets + 1, DataManager.user.player.item[7]);
		Assert.Equal(0, SeqReward.GetCardListNum());
	}

	// Too few stones, or no room in the card box, is refused and changes nothing.
	[Fact]
	public void AGachaIsRefusedForTooFewStonesOrAFullBox()
	{
		using var run = new GameRun();
		run.Start();
		var acc = DataManager.accessor;
		int cards = DataManager.user.player.card.Length;
		Assert.Equal(DP_RESULT.ERR_DATA_MISMATCH, Call(cb => acc.execGacha(cb, "id=1&num=10", "gacha")));
		run.Server.User.Player["cardMax"] = cards;
		Assert.Equal(DP_RESULT.ERR_DATA_MISMATCH, Call(cb => acc.execGacha(cb, "id=3&num=1", "gacha")));
		Assert.Equal(cards, run.Server.User.Cards.Count);
		Assert.Equal(10, run.Server.User.Stone);
		Assert.Equal(1, run.Server.User.Item(7));
	}
}
