using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the quest list of a place (PanelQuestDigest) lists its quests in order, and a quest goes on to the party check.
public class HomeQuestDigestTests
{
	[Fact]
	public void APlacesQuestsAreListedInOrderAndAQuestGoesOnToThePartyCheck()
	{
		using var run = new GameRun();
		var forest = (Dictionary<string, object>)((List<object>)run.Server.Master.Tables["worldinfo"]["place"])[1];
		forest["quests"] = new List<object> { 5, 2 };	// the time attack first in the master
		HomeScreen.Start(run);
		HomeScreen.Tap("AreaIcon_0001");
		HomeScreen.Tap("Place_0002");

		// the story quest comes before the special one
		Transform story = Commands.Find("00_QuestIcon_0001").transform, special = Commands.Find("05_QuestIcon_0000").transform;
		Assert.True(story.localPosition.x < special.localPosition.x);
		Assert.Equal("1-2", story.Find("_number").GetComponent<UILabel>().text);
		Assert.Equal("Trial of Speed", special.Find("_questName").GetComponent<UILabel>().text);

		HomeScreen.Tap("00_QuestIcon_0001");
		Assert.Null(Commands.Find("Btn_CloseQuests"));
		HomeScreen.Tap("Btn_NoHelper");
		Assert.Equal("Forest Edge", HomeScreen.Label("_txtQuestName"));
		HomeScreen.Tap("Btn_PartyCancel");
		Assert.NotNull(Commands.Find("Btn_CloseQuests"));

		HomeScreen.Tap("00_QuestIcon_0001");
		HomeScreen.Tap("Btn_NoHelper");
		HomeScreen.Tap("Btn_PartyStart");
		HomeScreen.Reaches("Battle");
		Assert.Equal(2, DataManager.quest.lastPlayedQuest.quest_id);
		Assert.Equal(-1, SeqMap._selectedQuestId);
	}
}
