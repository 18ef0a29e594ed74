using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The party screen as a user works it in the tests: opening it, tapping, and reading what it shows.
public static class PartyScreen
{
	// The main menu's Party button.
	public static void Open()
	{
		Assert.True(GameRun.Frames(() => Commands.Find("Btn_Party_0") != null));
		Tap("Btn_Party_0");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Party" && Commands.Find("PartySlot_0") != null));
	}

	public static void Tap(string name)
	{
		Assert.Equal("tapped " + name, Commands.Run("tap " + name));
		EngineDriver.Step(15);
	}

	// Taps the card (in a list or a slot) that shows the card of the user's idx.
	public static void TapCard(long idx)
	{
		Assert.True(UICamera.Tap(Commands.Find("Info_" + idx).transform.parent.gameObject));
		EngineDriver.Step(15);
	}

	// Opens the sort panel, turns the drum to its item i and chooses it (a tap on an item turns the drum to it,
	// a tap on the one in the middle chooses it).
	public static void Choose(string drum, int i)
	{
		Tap("Btn_Sort");
		string item = string.Format("{0}_{1:D2}", drum, i);
		if (Commands.Find(drum).GetComponent<DrumRoll>().GetSnappedItem().GetIndex() != i) Tap(item);
		Tap(item);
	}

	public static string Label(string name)
	{
		return Commands.Find(name).GetComponent<UILabel>().text;
	}

	// Leaves for the map (saving the parties) and waits until the map is up.
	public static void Leave()
	{
		Tap("Btn_Map");
		Assert.True(GameRun.Frames(() => EngineDriver.CurrentScene == "Map"));
	}

	// Gives the user of the server a character card (before the game starts).
	public static void AddCard(GameRun run, long idx, int id, int lv)
	{
		run.Server.User.Cards.Add(new Dictionary<string, object> {
			["idx"] = idx, ["ID"] = id, ["type"] = 0, ["flag"] = 0, ["lv"] = lv, ["maxlv_now"] = 60, ["limit_break"] = 0, ["exp"] = 0,
			["HP"] = 100 + lv, ["ATK"] = 50 + (int)idx, ["sellPrice"] = 100, ["locked"] = false, ["skillid"] = new List<object> { 1, 2 }, ["weaponid"] = 1,
			["currentWeapon"] = 0, ["supporterIdx"] = -1 });
	}
}
