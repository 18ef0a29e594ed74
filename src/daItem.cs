// Item names from the master "itemlist".
public class daItem
{
	public NameEntry[] itemlist;

	public void clear() { itemlist = null; }
	public string GetName(int id) { return NameEntry.Find(itemlist, id); }
}
