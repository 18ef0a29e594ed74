using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A row of the casino quest list (CasinoListItem): the time attack's name, level, ticket cost, gold and silver times,
// best time and entry limit; a tap on the row starts its quest (party check, then the battle).
public class CasinoListTests
{
	[Fact]
	public void ARowShowsItsTimeAttackAndStartsIt()
	{
		using var run = new GameRun();
		CasinoScreen.Digest(run, 5)["entry_limited"] = new Dictionary<string, object> { ["category"] = 0, ["param"] = new Dictionary<string, object> { ["border"] = 99, ["compare"] = 2 } };
		var cur = (Dictionary<string, object>)((List<object>)run.Server.User.Quests["other"])[0];
		cur["time_record"] = 4307;
		CasinoScreen.Open(run);

		Assert.Null(Commands.Find("Casino_2"));		// only the time attacks get a row
		CasinoScreen.Has("label _QuestName: Trial of Speed");
		CasinoScreen.Has("label _QuestLv: 2");
		CasinoScreen.Has("label _TicketNum: ×1");
		CasinoScreen.Has("label _timeGold: 0～30秒");
		CasinoScreen.Has("label _timeSilver: 30～60秒");
		CasinoScreen.Has("label _timeBest: 43.07sec");
		// the cost limit in place of the quest icon
		CasinoScreen.Has("label _costNum: 99");
		Assert.Null(Commands.Find("_iconTex"));
		Assert.Null(Commands.Find("_rareRegulation"));
		Assert.Equal("com_Logo_IkaGentei_01", Commands.Find("_limitedCompare").GetComponent<UISprite>().spriteName);

		Assert.Equal("tapped Casino_5", Commands.Run("tap Casino_5"));
		HomeScreen.Tap("Btn_NoHelper");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_PartyStart") != null));
		CasinoScreen.Has("label _txtQuestName: Trial of Speed");
		Commands.Run("tap Btn_PartyStart");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Battle"));
		Assert.Equal(5, DataManager.quest.lastPlayedQuest.quest_id);
		Assert.Equal(1, run.Server.User.Item((int)ItemCode.TICKET_03));	// the entry took the quest's ticket of the two
	}

	// A quest without a best time shows none; a job limit of three jobs shows the two jobs left out, marked "not allowed".
	[Fact]
	public void NoBestTimeAndAJobLimit()
	{
		using var run = new GameRun();
		CasinoScreen.Digest(run, 5)["entry_limited"] = new Dictionary<string, object> { ["category"] = 1,
			["param"] = new Dictionary<string, object> { ["enable_jobs"] = new List<object> { 0, 2, 4 }, ["compare"] = 1 } };
		CasinoScreen.Open(run);
		CasinoScreen.Has("label _timeBest: --.--");
		Assert.Null(Commands.Find("_costRegulation"));
		Assert.Equal("com_JobIconBig_01", Commands.Find("_jobCat2First").GetComponent<UISprite>().spriteName);
		Assert.Equal("com_JobIconBig_03", Commands.Find("_jobCat2Second").GetComponent<UISprite>().spriteName);
		Assert.Equal("com_Logo_Fuka_01", Commands.Find("_limitedCompare").GetComponent<UISprite>().spriteName);
	}

	// Without a casino ticket the server refuses the entry (the stamina is kept); with AP enough for the quest, though below
	// its maximum, the error (not the AP recovery) leads back to the casino town.
	[Fact]
	public void AnEntryWithoutATicketIsRefused()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 10;
		run.Server.User.AddItem((int)ItemCode.TICKET_03, -2);	// the user's two tickets spent
		CasinoScreen.Open(run);
		HomeScreen.Tap("Casino_5");
		HomeScreen.Tap("Btn_NoHelper");
		HomeScreen.Tap("Btn_PartyStart");
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Error") != null), "no error shown");
		Assert.Null(run.Server.User.Battle);
		Assert.Equal(10, GameServer.UserState.Int(run.Server.User.Player["staminaNow"]));
		HomeScreen.Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => Commands.Find("Casino_5") != null && Commands.Find("Btn_PartyStart") == null));
		Assert.Equal("Map", EngineDriver.CurrentScene);
	}
}
