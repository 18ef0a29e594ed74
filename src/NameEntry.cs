// A master entry that maps an id to a name (items, home towns, battle backgrounds).
public class NameEntry
{
	public int id;
	public string name;

	// The name of id in list, or an empty string.
	public static string Find(System.Collections.Generic.IEnumerable<NameEntry> list, int id)
	{
		if (list != null) foreach (NameEntry e in list) if (e.id == id) return e.name;
		return string.Empty;
	}
}
