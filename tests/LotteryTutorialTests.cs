using UnityEngine;
using Xunit;

// The tutorial from a new user: the first quest's battle and its ending drama lead to the fortune teller, whose draw is
// the tutorial's own button; its card goes into the box and the reward screen follows. At the next start her comment
// leads to the party, where the new card goes into the empty slot, and back on the map the tutorial is over.
public class LotteryTutorialTests
{
	[Fact]
	public void ANewUserPlaysTheTutorialToTheMap()
	{
		using var run = new GameRun(newUser: true);
		BattleScreen.Enter(run);
		Assert.Null(Commands.Find("Btn_Auto"));
		BattleScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_ResultNext") != null, 6000), "no result");
		BattleScreen.Tap("Btn_ResultNext");
		Assert.True(GameRun.Frames(() => Commands.Find("_text") is GameObject t && t.GetComponent<UILabel>().text != ""), "no ending drama");
		BattleScreen.Tap("Btn_Next");
		HomeScreen.Reaches("Lottery");

		int cards = run.Server.User.Cards.Count;
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_TutorialGacha") != null));
		Assert.Null(Commands.Find("Btn_Ring"));
		Assert.False(Commands.Find("Btn_Back").GetComponent<UIButton>().isEnabled);
		LotteryScreen.Tap("Btn_TutorialGacha");
		Assert.Equal("ID_MSG_TUTO_GACHA", LotteryScreen.Label("_message"));
		Assert.Null(Commands.Find("Btn_Cancel"));	// no way out
		LotteryScreen.Tap("Btn_OK");
		HomeScreen.Reaches("Reward");
		Assert.Equal(cards + 1, DataManager.user.player.card.Length);
		Assert.Equal(1, SeqReward.GetCardListNum());

		run.Start("Party");
		Assert.True(GameRun.Frames(() => Commands.Find("PartySlot_3") != null));
		Assert.False(Commands.Find("Btn_Map").GetComponent<UIButton>().isEnabled);
		PartyScreen.Tap("PartySlot_3");
		PartyScreen.TapCard(cards + 1);
		PartyScreen.Leave();
		Assert.True(GameRun.Frames(() => !TutorialManager.IsRunning() && Commands.Find("Btn_Party_0") is GameObject b && b.GetComponent<UIButton>().isEnabled));
	}
}
