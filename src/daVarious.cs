using System.Collections.Generic;

// Miscellaneous master data ("various"): the quest events, kept as sent. Loading adds to what is there.
public class daVarious
{
	public List<Dictionary<string, object>> questEvent = new List<Dictionary<string, object>>();

	public void ToObject(object node)
	{
		List<object> list = node as List<object>;
		if (list != null) foreach (object o in list) if (o is Dictionary<string, object> d) questEvent.Add(d);
	}
}
