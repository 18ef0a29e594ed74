using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The item list (the main menu's "Option"): the items and soul stones with their counts; a recovery item is used through
// the server and the counts and gauges follow; an item that can't be used now says so.
public class ItemListTests
{
	// Starts the game with the texts whose numbers the tests read, and opens the item list from the main menu.
	static void Open(GameRun run)
	{
		run.Start();
		Localization.instance.Load(new TextAsset("ID_MSG_CUR_AP = (AP {0}/{1})\nID_MSG_CUR_SOUL = (Soul {0}/{1})"));
		Assert.True(GameRun.Frames(() => Commands.Run("tap Btn_Menu_5") == "tapped Btn_Menu_5"));
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Option" && Commands.Find("ItemListItem_00") != null));
	}

	static void Tap(string name)
	{
		Assert.Equal("tapped " + name, Commands.Run("tap " + name));
		EngineDriver.Step(10);
	}

	// The rows shown, "name ×count" each.
	static string Rows()
	{
		var rows = new List<string>();
		foreach (string l in Commands.Screen().Split('\n'))
			if (l.Contains("label _txtName: ")) rows.Add(l.Substring(l.IndexOf(": ") + 2));
			else if (l.Contains("label _txtNum: ")) rows[rows.Count - 1] += " " + l.Substring(l.IndexOf(": ") + 2);
		return string.Join(", ", rows);
	}

	static string Message() => Commands.Find("_message").GetComponent<UILabel>().text;

	[Fact]
	public void ItemsAndStonesAreListedAndRecoveryItemsFillTheirGauges()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 5;
		run.Server.User.Player["powerNow"] = 1;
		Open(run);
		Assert.Equal("精灵石 ×10, Stamina Potion ×3, Guts Charm ×1, Revival Feather ×2, Gacha Ticket ×1, Casino Ticket ×2, Fortune Ring ×3, Statue of Growth ×1", Rows());

		Tap("ItemListItem_001");
		Assert.Contains("(AP 5/20)", Message());
		Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => DataManager.user.player.staminaNow == 20 && Rows().Contains("Stamina Potion ×2")));
		Assert.Equal(2, run.Server.User.Item(1));

		Tap("ItemListItem_002");
		Assert.Contains("(Soul 1/3)", Message());
		Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => DataManager.user.player.powerNow == 3 && !Rows().Contains("Guts Charm")));
		Assert.Equal("精灵石 ×10, Stamina Potion ×2, Revival Feather ×2, Gacha Ticket ×1, Casino Ticket ×2, Fortune Ring ×3, Statue of Growth ×1", Rows());
		Assert.Equal(3, GameServer.UserState.Int(run.Server.User.Player["powerNow"]));

		// back on the map, the header shows the full AP
		Tap("Btn_Back");
		Assert.True(GameRun.Frames(() => Commands.Find("Label_AP") != null));
		Assert.Equal("AP 20/20", Commands.Find("Label_AP").GetComponent<UILabel>().text);
	}

	// A full gauge; the fever item outside a fever (its gauge as it is: once shown as max/max); a fever that the server
	// has ended (once told with the generic key).
	[Fact]
	public void AnItemThatCantBeUsedNowSaysSo()
	{
		using var run = new GameRun();
		run.Server.User.Player["staminaNow"] = 5;
		run.Server.User.AddItem((int)ItemCode.STAMINA_02, 1);
		((List<object>)run.Server.Master.Tables["itemlist"]["itemlist"]).Add(new Dictionary<string, object> { ["id"] = 4, ["name"] = "Fever Potion" });
		var cover = (Dictionary<string, object>)run.Server.Master.Game["cover"];
		cover["dist_end"] = GameServer.Server.Now + 3600;	// the event is shown, its play period is over
		Open(run);
		Assert.Equal("精灵石 ×10, Stamina Potion ×3, Guts Charm ×1, Revival Feather ×2, Fever Potion ×1, Gacha Ticket ×1, Casino Ticket ×2, Fortune Ring ×3, Statue of Growth ×1", Rows());

		Tap("ItemListItem_002");
		Assert.Contains("(Soul 3/3)", Message());
		Assert.Null(Commands.Find("Btn_Cancel"));
		Tap("Btn_OK");
		Assert.Contains("button ItemListItem_002\n", Commands.Screen() + "\n");

		Tap("ItemListItem_004");
		Assert.Contains("(AP 5/20)ID_MSG_NOW_NOT_FEVERTIME", Message());
		Assert.Null(Commands.Find("Btn_Cancel"));
		Tap("Btn_OK");

		DataManager.cover.feverMode = FeverType.Fever;	// a fever as the last battle left it
		Tap("ItemListItem_004");
		Tap("Btn_OK");
		Assert.True(GameRun.Frames(() => Commands.Find("Panel_Error") != null));
		Assert.Equal("ID_MSG_END_OF_FEVER_TIME", Commands.Find("Panel_Error").GetComponent<PanelCommonDialog>()._message.text);
		Assert.Equal(1, run.Server.User.Item(4));
		Assert.Equal(1, run.Server.User.Item(2));
	}
}
