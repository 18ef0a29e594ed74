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

	// The candidates as the party model lists them (a new model forgets the member being served: it is given back).
	static long[] Expected(PartyManager.SupportSortType sort, PartyManager.SupportFilterType filter)
	{
		PartyManager.MemberData target = PartyManager.GetSupporterTarget();
		PartyManager model = new PartyManager();
		PartyManager.SetSupportTarget(target);
		return model.GetSupporterList(sort, filter, 0).Select(m => m._cardInfo.idx).ToArray();
	}

	[Fact]
	public void ASupporterIsChosenRemovedAndSavedFromTheSortedAndFilteredList()
	{
		using var run = new GameRun();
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
			Assert.Equal(Expected(0, (PartyManager.SupportFilterType)f), Shown());
			Assert.Equal(PartyManager._supFilterTxt[f], PartyScreen.Label("_txtFilterType"));
		}
		PartyScreen.Choose("DrumRoot01", 0);
		for (int s = 0; s < (int)PartyManager.SupportSortType.Max; s++)
		{
			PartyScreen.Choose("DrumRoot02", s);
			Assert.Equal(Expected((PartyManager.SupportSortType)s, 0), Shown());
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
