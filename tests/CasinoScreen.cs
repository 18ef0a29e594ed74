using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The casino town (PanelTown) on the home map, as a casino place would open it: nothing in the build opens it yet.
public static class CasinoScreen
{
	public static PanelTown Open()
	{
		GameObject seq = Object.FindObjectOfType<SeqMap>().gameObject;
		GameObject go = NGUITools.AddChild(seq, Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject);
		go.name = "Panel_Town";
		PanelTown town = go.GetComponent<PanelTown>();
		town.Initialize(new MapTextureManager(), seq, new[] { DataManager.quest.findDigest(1), DataManager.quest.findDigest(5) });
		Commands.Run("frames 2");
		return town;
	}

	// The master record of quest id.
	public static Dictionary<string, object> Digest(GameRun run, int id) =>
		(Dictionary<string, object>)((List<object>)run.Server.Master.Tables["questdigest"]["questdigest"]).Find(d => System.Convert.ToInt32(((Dictionary<string, object>)d)["quest_id"]) == id);

	public static void Has(string line) => Assert.Contains("\n  " + line + "\n", Commands.Screen() + "\n");
}
