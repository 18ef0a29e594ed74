using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Drawing from the gacha page: the page's link, the confirm dialog, the draw on the server, the new card in the user's box,
// then the reward screen and back to the lottery with the stones left. A draw that the stones or the card box can't take is refused with its message, and nothing changes.
public class LotteryDrawTests
{
	[Fact]
	public void DrawPutsTheCardInTheBoxAndShowsTheReward()
	{
		using var run = new GameRun();
		run.Start();
		LotteryScreen.Open();
		int cards = run.Server.User.Cards.Count, stones = DataManager.user.player.soulStone;
		LotteryScreen.Web("Stone gacha x1");
		Assert.Equal("Stone gacha x1", LotteryScreen.Label("_message"));	// the link's text, in the confirm dialog
		LotteryScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Reward"));
		Assert.Equal(cards + 1, run.Server.User.Cards.Count);
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(stones - 5, DataManager.user.player.soulStone);
		Assert.Equal(1, SeqReward.GetCardListNum());
		Assert.True(SeqReward._isLottery);
		Assert.True(GameRun.Frames(() => Commands.Find("Card_0") != null));
		LotteryScreen.Tap("Btn_Next");
		LotteryScreen.Page("/web/gacha");
		Assert.Equal(stones - 5 + "ID_UI_COUNT", LotteryScreen.Label("SoulStone"));
	}

	[Fact]
	public void TooFewStonesAreRefused()
	{
		using var run = new GameRun();
		run.Start();
		LotteryScreen.Open();
		int cards = run.Server.User.Cards.Count;
		LotteryScreen.Web("Stone gacha x10");	// 50 stones; 10 held
		LotteryScreen.Tap("Btn_OK");
		Refused(run, cards);
		Assert.Equal(10, DataManager.user.player.soulStone);
	}

	// A full box with a crowded present box warns first: No goes back, Yes draws (and the server refuses).
	[Fact]
	public void AFullBoxWithManyPresentsWarnsFirst()
	{
		using var run = new GameRun();
		for (int i = 0; i < 50; i++) run.Server.User.Presents.Add(new Dictionary<string, object> { ["idx"] = 100 + i, ["type"] = 0, ["id"] = 0, ["val"] = 10, ["text"] = "gift" });
		int cards = run.Server.User.Cards.Count;
		run.Server.User.Player["cardMax"] = cards;
		run.Start();
		LotteryScreen.Open();
		LotteryScreen.Web("Stone gacha x1");
		LotteryScreen.Tap("Btn_OK");
		Assert.StartsWith("[ff0000]礼盒已满！", LotteryScreen.Label("_message"));
		LotteryScreen.Tap("Btn_Cancel");
		LotteryScreen.Page("/web/gacha");
		Assert.Null(Commands.Find("Panel_Error"));

		LotteryScreen.Web("Stone gacha x1");
		LotteryScreen.Tap("Btn_OK");
		LotteryScreen.Tap("Btn_OK");
		Refused(run, cards);
	}

	// The error window tells why; its OK brings the page back, and the box is as it was.
	static void Refused(GameRun run, int cards)
	{
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Error") != null));
		Assert.StartsWith("ID_MSG_ERROR_UPDATE_SCENE", Commands.Find("Panel_Error").GetComponent<PanelCommonDialog>()._message.text);
		LotteryScreen.Tap("Btn_OK");
		LotteryScreen.Page("/web/gacha");
		Assert.Equal(cards, run.Server.User.Cards.Count);
		Assert.Equal(cards, DataManager.user.player.card.Length);
		Assert.Equal("Lottery", EngineDriver.CurrentScene);
	}
}
