using UnityEngine;
using Xunit;

// The tutorial's draw: the fortune teller's talk leads to the tutorial's own draw button; the draw is the tutorial step's,
// its card goes into the box and the reward screen follows.
public class LotteryTutorialTests
{
	[Fact]
	public void TheTutorialDrawGivesACard()
	{
		using var run = new GameRun();
		run.Server.User.Player["tutorial"] = (int)TutorialManager.TutorialStep.Lottery;
		int cards = run.Server.User.Cards.Count;
		run.Start("Lottery");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_TutorialGacha") != null));
		Assert.Null(Commands.Find("Btn_Ring"));
		Assert.False(Commands.Find("Btn_Back").GetComponent<UIButton>().isEnabled);
		LotteryScreen.Tap("Btn_TutorialGacha");
		Assert.Equal("ID_MSG_TUTO_GACHA", LotteryScreen.Label("_message"));
		Assert.Null(Commands.Find("Btn_Cancel"));	// no way out
		LotteryScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Reward"), "the tutorial draw gave no card");
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(1, SeqReward.GetCardListNum());
	}
}
