using System.Collections.Generic;
using MiniJSON;

// Battle background names from the master "battleinfo" (key "battle_bg"). Loading adds to what is there.
public class daBattleInfo
{
	List<NameEntry> _bg = new List<NameEntry>();

	public void ToObject(object node) { _bg.AddRange(Json.ToObjectArray<NameEntry[]>(node)); }
	public string GetBgName(int id) { return NameEntry.Find(_bg, id); }
}
