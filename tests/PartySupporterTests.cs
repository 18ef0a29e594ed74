using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Choosing a supporter for a party member: the candidates sorted and filtered by the drums, the choice kept;
// one chosen, then removed with its own button, then chosen again and saved with the party.
public class PartySupporterTests
{
	static SupporterSelectItem Item(long idx)
	{
		return Object.FindObjectsOfType<SupporterSelectItem>().First(i => i.gameObject.activeInHierarchy && i.GetCardInfo() != null && i.GetCardInfo().idx == idx);
	}

	// Taps the select button of the candidate card idx; false when it can't be tapped.
	static bool Select(long idx)
	{
		bool ok = UICamera.Tap(Item(idx)._btnSelect.gameObject);
		EngineDriver.Step(15);
		return ok;
	}

	static long[] Shown()
	{
		return Object.FindObjectsOfType<SupporterSelectItem>().Where(i => i.gameObject.activeInHierarchy && i._nullItemRoot.activeSelf)
			.OrderBy(i => i.name).Select(i => i.GetCardInfo().idx).ToArray();
	}

	// The candidates for each filter (by level), then for each sort: the cards outside the parties first. The Hero's job
	// is Slime's and Garo's, his home Ren's and Fina's; of the four outside all but the Red Dragon (5) fit the cost left (4).
	static readonly string[] ByFilter = { "101 100 103 102 2 3 4", "102 3", "100 2", "", "100 103 102" };
	static readonly string[] BySort = { "101 100 103 102 2 3 4", "101 100 103 102 2 3 4", "103 102 100 101 2 3 4",
		"101 100 103 102 2 4 3", "100 101 103 102 2 3 4", "100 101 103 102 2 3 4" };

	[Fact]
	public void ASupporterIsChosenRemovedAndSavedFromTheSortedAndFilteredList()
	{
		using var run = new GameRun();
		run.Server.User.Cards.Remove(run.Server.User.Card(6));	// the orders below are of the cards without Ren's
		PartyScreen.AddCard(run, 100, 6, 45);		// Ren, same home as the Hero
		PartyScreen.AddCard(run, 101, 201, 50);		// Red Dragon
		PartyScreen.AddCard(run, 102, 101, 40);		// Slime, same job
		PartyScreen.AddCard(run, 103, 102, 42);		// Goblin
		run.Start();
		PartyScreen.Open();
		PartyScreen.Tap("Supporter_1");				// the Hero's supporter

		for (int f = 0; f < (int)PartyManager.SupportFilterType.Max; f++)
		{
			PartyScreen.Choose("DrumRoot01", f);
			Assert.Equal(ByFilter[f], string.Join(" ", Shown()));
			Assert.Equal(PartyManager._supFilterTxt[f], PartyScreen.Label("_txtFilterType"));
		}
		PartyScreen.Choose("DrumRoot01", 0);
		for (int s = 0; s < (int)PartyManager.SupportSortType.Max; s++)
		{
			PartyScreen.Choose("DrumRoot02", s);
			Assert.Equal(BySort[s], string.Join(" ", Shown()));
		}

		Assert.True(Select(100));
		Assert.Equal("19/20", PartyScreen.Label("SupporterCost"));	// 16 and Ren's supporter cost 3
		Assert.Equal("Ren", Commands.Find("SupporterBase").GetComponent<CardListItem>()._txtSupporter.text);
		Assert.Equal("移除", Item(100)._txtSelectBtn.text);
		Assert.True(Select(100));								// its own button removes it
		Assert.Equal("16/20", PartyScreen.Label("SupporterCost"));
		Assert.True(Select(100));

		PartyScreen.Tap("Btn_Back");
		EngineDriver.Step(30);
		Assert.Equal("19/20", PartyScreen.Label("TotalCost"));
		PartyScreen.Tap("Supporter_1");							// the sort chosen last is kept
		Assert.Equal(PartyManager._supSortTxt[(int)PartyManager.SupportSortType.Max - 1], PartyScreen.Label("_txtSortType"));
		PartyScreen.Tap("Btn_Back");
		EngineDriver.Step(30);
		PartyScreen.Leave();
		Assert.Equal(100L, System.Convert.ToInt64(((List<object>)run.Server.User.Deck["supMainForm0"])[0]));
	}
}
