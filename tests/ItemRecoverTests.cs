using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The recovery select: a quest that needs more AP than the player has offers the stones and recovery items; the choice
// (or the close) reaches the map sequence, after which the quest is entered.
public class ItemRecoverTests
{
	static void Tap(string name)
	{
		Assert.Equal("tapped " + name, Commands.Run("tap " + name));
		EngineDriver.Step(10);
	}

	// From the world map to the first quest's list.
	static void OpenQuests()
	{
		Assert.True(GameRun.Frames(() => Commands.Run("tap AreaIcon_0001") == "tapped AreaIcon_0001"));
		EngineDriver.Step(10);
		Tap("Place_0001");
	}

	// The quest's party check and its start, short of AP.
	static void StartQuest()
	{
		Tap("00_QuestIcon_0000");
		Tap("Btn_NoHelper");
		Tap("Btn_PartyStart");
		Assert.True(GameRun.Frames(() => Commands.Find("RecoverItem_0") != null && UICamera.IsTouchable(Commands.Find("Btn_RecoverClose"))));
		EngineDriver.Step(10);
	}

	[Fact]
	public void AQuestShortOfAPOffersTheRecoveryItemsAndIsEnteredAfterOne()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 0;
		run.Start();
		OpenQuests();
		StartQuest();
		string screen = Commands.Screen();
		Assert.Contains("button RecoverItem_0\n  label _txtName: 精灵石\n  label _txtNum: ×10", screen);
		Assert.Contains("button RecoverItem_1\n  label _txtName: Stamina Potion\n  label _txtNum: ×3", screen);
		Assert.Contains("button RecoverItem_2 (disabled)", screen);

		// closed: back to the place's quests
		Tap("Btn_RecoverClose");
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_PartyStart") == null && Commands.Find("00_QuestIcon_0000") != null));

		StartQuest();
		Tap("RecoverItem_1");
		Assert.Contains("（现在的AP  0/20）", Commands.Find("_message").GetComponent<UILabel>().text);
		Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Battle"), "the quest was not entered");
		Assert.Equal(2, run.Server.User.Item(1));
		Assert.Equal(10, run.Server.User.Stone);
		Assert.Equal(17, GameServer.UserState.Int(run.Server.User.Player["staminaNow"]));
	}

	// The fever item goes to the server as an item use (UseItem), while the event's fever runs.
	[Fact]
	public void TheFeverItemIsUsedAndTheQuestEntered()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 0;
		run.Server.User.AddItem((int)ItemCode.STAMINA_02, 1);
		var cover = (Dictionary<string, object>)run.Server.Master.Game["cover"];
		cover["event_end"] = cover["dist_end"] = GameServer.Server.Now + 3600;
		run.Start();
		DataManager.cover.feverMode = FeverType.Fever;	// a fever as the last battle left it
		OpenQuests();
		StartQuest();
		Tap("RecoverItem_2");
		Assert.Contains("FEVER TIME 中！", Commands.Find("_message").GetComponent<UILabel>().text);
		Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Battle"), "the quest was not entered");
		Assert.Equal(0, run.Server.User.Item(4));
		Assert.Equal(3, run.Server.User.Item(1));
	}
}
