using System.Collections.Generic;
using Xunit;

// Editing a party: a member out, a card into an empty slot, two members swapped, the party cleared; the cost
// follows, and leaving saves the parties to the server, where the next start finds them.
public class PartyEditTests
{
	static long[] Form(GameRun run, string key) => ((List<object>)run.Server.User.Deck[key]).ConvertAll(System.Convert.ToInt64).ToArray();

	[Fact]
	public void EditsShowTheCostAndAreSavedForTheNextStart()
	{
		using var run = new GameRun();
		run.Start();
		PartyScreen.Open();
		Assert.Equal("16/20", PartyScreen.Label("TotalCost"));	// Hero 5, Fina 4, Garo 3; sub Lilia 4

		PartyScreen.Tap("PartySlot_2");		// Garo's slot: the list opens with Garo first, chosen
		PartyScreen.TapCard(3);				// tapped again: out of the party
		Assert.Equal("13/20", PartyScreen.Label("TotalCost"));
		PartyScreen.Tap("PartySlot_5");		// the empty second sub slot
		PartyScreen.TapCard(3);
		Assert.Equal("16/20", PartyScreen.Label("TotalCost"));
		PartyScreen.Tap("PartySlot_1");		// Fina trades places with the sub Lilia
		PartyScreen.TapCard(4);
		Assert.Equal("Lilia", Commands.Find("PartySlot_1").GetComponent<CardListItem>().GetMemberData()._cardName);

		PartyScreen.Leave();
		Assert.Equal(new long[] { 1, 4, -1, -1 }, Form(run, "mainForm0"));
		Assert.Equal(new long[] { 2, 3 }, Form(run, "subForm0"));

		run.Start();						// the next start reads them back
		Assert.Equal(new long[] { 1, 4, -1, -1 }, DataManager.user.player.GetPartyForm(0).mainForm);
		PartyScreen.Open();
		PartyScreen.Tap("Btn_Reset");		// clear: all but the leader of the main party
		PartyScreen.Tap("Btn_OK");
		Assert.Equal("5/20", PartyScreen.Label("TotalCost"));
		Assert.Null(Commands.Find("PartySlot_1").GetComponent<CardListItem>().GetCardInfo());
		PartyScreen.Leave();
		Assert.Equal(new long[] { 1, -1, -1, -1 }, Form(run, "mainForm0"));
	}
}
