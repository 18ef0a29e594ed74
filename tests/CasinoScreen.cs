using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The casino town (PanelTown) as a user opens it: the map, the area, the place and its time attack's icon.
public static class CasinoScreen
{
	public static void Open(GameRun run)
	{
		HomeScreen.Start(run);
		HomeScreen.Tap("AreaIcon_0001");
		HomeScreen.Tap("Place_0002");
		HomeScreen.Tap("05_QuestIcon_0001");	// the time attack of the Forest's quests (2, 5)
		Assert.True(GameRun.Frames(() => Commands.Find("Casino_5") != null), "no casino town");
	}

	// The master record of quest id.
	public static Dictionary<string, object> Digest(GameRun run, int id) =>
		(Dictionary<string, object>)((List<object>)run.Server.Master.Tables["questdigest"]["questdigest"]).Find(d => System.Convert.ToInt32(((Dictionary<string, object>)d)["quest_id"]) == id);

	public static void Has(string line) => Assert.Contains("\n  " + line + "\n", Commands.Screen() + "\n");
}
