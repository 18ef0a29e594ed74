using System;
using MiniJSON;

// The user's state in the cover (map) event: its text, points, fever mode and the finished events.
public class daCover
{
	public string text;
	public int point = -1;				// -1: not loaded yet
	public FeverType feverMode = FeverType.None;
	public int[] coverList;				// finished cover events, for the book

	public bool isOpen { get { return DataManager.gameinfo.cover.isOpen; } }
	public bool isPlayable
	{
		get { CoverEvent c = DataManager.gameinfo.cover; int now = DataManager.getServerTime(); return c.event_start <= now && now < c.event_end; }
	}

	// The battle result's "fever": a number or a FeverType name; anything else ends the fever.
	public void setFeverMode(string mode)
	{
		int n;
		FeverType f;
		if (int.TryParse(mode, out n)) feverMode = (FeverType)n;
		else feverMode = Enum.TryParse(mode, true, out f) ? f : FeverType.None;
	}

	public void GetResult(object list) { coverList = Json.ToObjectArray<int[]>(list); }

	public void ClearProgress()
	{
		text = null;
		point = -1;
		feverMode = FeverType.None;
		coverList = null;
	}
}
