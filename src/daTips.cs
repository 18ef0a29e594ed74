using System.Collections.Generic;

// Loading tips shown during battle loads.
public class daTips
{
	public List<string> list = new List<string>();

	public void clear() { list.Clear(); }
}
