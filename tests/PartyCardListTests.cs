using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The card list of the party screen: sorted and filtered by each choice that the drum rolls offer, the choice
// kept between visits; with more cards than its 13 slots it recycles them while it scrolls.
public class PartyCardListTests
{
	static void AddCards(GameRun run, int n)
	{
		int[] ids = { 3, 4, 5, 6, 101, 102, 103, 201 };
		for (int i = 0; i < n; i++) PartyScreen.AddCard(run, 100 + i, ids[i % ids.Length], 1 + i * 7 % 50);
	}

	// The cards the list shows, in order (its first 13).
	static long[] Shown()
	{
		var items = Object.FindObjectsOfType<CardListItem>().Where(c => c.name.StartsWith("CardListItem_") && c.gameObject.activeInHierarchy);
		return items.OrderBy(c => c.name).Select(c => c.GetCardInfo().idx).ToArray();
	}

	static string Ids() => string.Join(" ", Shown());

	// The cards shown for each filter with the default sort (the reinforce card 5 passes every class filter; only Ren's
	// 103 lacks a skill of its character, 9; the voice actor and illustrator filters show the first name's cards), then
	// for each sort unfiltered (ties by level, then name).
	static readonly string[] ByFilter = { "5 100 101 102 103 104 105 106 107 108 109", "100 101 102 103 104 105 106 107 108 109",
		"5 101 104 109", "5 107", "5 103 105 106", "5", "5 100 102 108", "", "5", "", "", "",
		"100 101 102 103 104 105 106 107 108 109", "", "", "", "", "", "", "", "",	// all carry swords
		"107", "103", "100 102 108", "5 101 109", "104 105 106", "103", "100 108 105 107 103", "101 109 105 103" };
	static readonly string[] BySort = { "5 100 101 102 103 104 105 106 107 108 109", "109 108 107 106 105 104 103 102 101 100 5",
		"107 103 102 108 100 109 101 5 106 105 104", "104 105 106 5 101 109 100 108 102 103 107",
		"103 102 108 100 109 101 107 106 105 104 5", "5 104 105 106 107 101 109 100 108 102 103",
		"107 106 105 104 103 102 109 101 108 100 5", "100 5 108 101 109 102 103 104 105 106 107",
		"107 106 105 104 103 102 109 101 108 100 5", "109 108 107 106 105 104 103 102 101 100 5",
		"106 100 108 101 109 105 102 107 103 104 5", "100 108 101 109 106 105 102 107 103 104 5",
		"106 100 108 101 109 105 102 107 103 104 5", "106 100 108 101 109 105 102 107 103 104 5" };	// no sale prices: by name

	[Fact]
	public void EachDrumChoiceSortsOrFiltersTheListAndIsKept()
	{
		using var run = new GameRun();
		run.Server.User.Cards.Remove(run.Server.User.Card(6));	// the orders below are of the cards without Ren's
		AddCards(run, 10);
		var charas = (List<object>)run.Server.Master.Tables["charainfo"]["charainfo"];
		foreach (Dictionary<string, object> c in charas) { int cid = System.Convert.ToInt32(c["cid"]); c["voice_artist"] = "VA" + cid % 3; c["illustrator"] = "IL" + cid % 2; }
		run.Start();
		PartyScreen.Open();
		PartyScreen.Tap("Btn_Switch");		// the cards outside the party

		for (int f = 0; f < (int)PartyManager.FilterType.Max; f++)
		{
			PartyScreen.Choose("DrumRoot01", f);
			Assert.Equal(ByFilter[f], Ids());
		}
		PartyScreen.Choose("DrumRoot01", 0);
		for (int s = 0; s < (int)PartyManager.SortType.Max; s++)
		{
			PartyScreen.Choose("DrumRoot02", s);
			Assert.Equal(BySort[s], Ids());
			Assert.Equal(PartyManager._sortTypeTxt[s], PartyScreen.Label("_txtSortType"));
		}

		// The filter entry named voice actor (ID_UI_FILTER_20) brings the drum of the voice actors' names.
		PartyScreen.Tap("Btn_Sort");
		GameObject vaEntry = Commands.Find("DrumRoot01").GetComponentsInChildren<DrumRollItem>().First(d => d.GetText() == "ID_UI_FILTER_20").gameObject;
		UICamera.Tap(vaEntry);
		UICamera.Tap(vaEntry);
		EngineDriver.Step(15);
		Assert.Equal("ID_UI_FILTER_20", PartyScreen.Label("_txtFilterType"));
		for (int v = 0; v < PartyManager.sortVoiceActorList.Length; v++)
		{
			PartyScreen.Choose("DrumRoot03", v);
			Assert.Equal(new[] { "100 108 105 107 103", "106 101 109", "102 104" }[v], Ids());
			Assert.Equal(PartyManager.sortVoiceActorList[v], PartyScreen.Label("_txtSortType"));
		}
		PartyScreen.Choose("DrumRoot01", (int)PartyManager.FilterType.GraphicDesigner);
		PartyScreen.Choose("DrumRoot04", 1);
		Assert.Equal("106 100 108 102 107 104", Ids());

		PartyScreen.Choose("DrumRoot01", (int)PartyManager.FilterType.Rarity_1);
		PartyScreen.Choose("DrumRoot02", (int)PartyManager.SortType.Lv_High);
		long[] kept = Shown();
		Assert.NotEmpty(kept);
		PartyScreen.Leave();
		PartyScreen.Open();
		PartyScreen.Tap("Btn_Switch");
		Assert.Equal(kept, Shown());
		Assert.Equal(PartyManager._sortTypeTxt[(int)PartyManager.SortType.Lv_High], PartyScreen.Label("_txtSortType"));
	}

	[Fact]
	public void ScrollingRecyclesTheThirteenSlots()
	{
		using var run = new GameRun();
		AddCards(run, 20);
		run.Start();
		PartyScreen.Open();
		PartyScreen.Tap("Btn_Switch");
		var all = new PartyManager().GetOtherMember(0, (PartyManager.SortType)PartyManager.getCardSortIndex(PartyManager.ListType.Party_Other), PartyManager.FilterType.None);
		Assert.True(all.Count > 13);
		Assert.Equal(13, Shown().Length);

		UICamera.Drag(Commands.Find("CardListItem_003"), new Vector2(-450f, 0f));
		EngineDriver.Step(30);
		// The slots now show the cards from the first one in the window on, each slot named after its card's
		// place in the list and one cell right of the one before.
		CardListItem[] slots = Object.FindObjectsOfType<CardListItem>().Where(c => c.name.StartsWith("CardListItem_")).OrderBy(c => c.name).ToArray();
		Assert.Equal(13, slots.Length);
		int first = int.Parse(slots[0].name.Substring("CardListItem_".Length));
		Assert.True(first >= 4);
		Assert.Equal(all.Skip(first).Take(13).Select(m => m._cardInfo.idx), slots.Select(c => c.GetCardInfo().idx));
		for (int i = 1; i < slots.Length; i++) Assert.Equal(100f, slots[i].transform.position.x - slots[i - 1].transform.position.x, 3);
	}
}
