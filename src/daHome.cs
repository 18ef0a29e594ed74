// Home town names (a character's home) from the master "homelist".
public class daHome
{
	public NameEntry[] homelist;

	public void clear() { homelist = null; }
	public string GetName(int id) { return NameEntry.Find(homelist, id); }
}
