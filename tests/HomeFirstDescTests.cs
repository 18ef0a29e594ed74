using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the first-time explanation (FirstDesc) shows once and sends its user flag.
public class HomeFirstDescTests
{
	[Fact]
	public void TheChainQuestExplanationShowsOnceAndSendsItsFlag()
	{
		using var run = new GameRun();
		var quests = (List<object>)run.Server.Master.Tables["questdigest"]["questdigest"];
		quests.Add(new Dictionary<string, object> { ["quest_id"] = 7, ["name"] = "Chain Tale", ["type"] = (int)QuestType.Campaign, ["area_id"] = 1, ["place_id"] = 1 });
		var place = (Dictionary<string, object>)((List<object>)run.Server.Master.Tables["worldinfo"]["place"])[0];
		place["quests"] = new List<object> { 1, 7 };
		HomeScreen.Start(run);
		HomeScreen.Tap("AreaIcon_0001");

		HomeScreen.Tap("Place_0001");
		Assert.Equal("■关于新手引导■", HomeScreen.Label("_title"));
		Assert.Null(Commands.Find("Btn_CloseQuests"));
		int flag = (int)USER_FLAGS.READ_CHAIN_QUEST;
		Assert.True(GameRun.Frames(() => (System.Convert.ToInt32(run.Server.User.Player["clientFlag"]) & flag) != 0), "the flag was not sent");

		HomeScreen.Tap("Btn_OK");
		Assert.Null(Commands.Find("_title"));
		// The second quest icon in place 1 is quest 7, read from its _questName label.
		Assert.Equal("Chain Tale", Commands.Find("02_QuestIcon_0001").transform.Find("_questName").GetComponent<UILabel>().text);

		HomeScreen.Tap("Btn_CloseQuests");
		HomeScreen.Tap("Place_0001");
		Assert.Null(Commands.Find("_title"));
		Assert.NotNull(Commands.Find("Btn_CloseQuests"));
	}
}
