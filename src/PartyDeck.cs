using System.Reflection;

// The USER_DECK record: the parties of the user, keys mainForm<i>, subForm<i>, supMainForm<i>, supSubForm<i> for i below JobModeType.MAX.
public class PartyDeck
{
	public long[] mainForm0, mainForm1, mainForm2, mainForm3, mainForm4;
	public long[] subForm0, subForm1, subForm2, subForm3, subForm4;
	public long[] supMainForm0, supMainForm1, supMainForm2, supMainForm3, supMainForm4;
	public long[] supSubForm0, supSubForm1, supSubForm2, supSubForm3, supSubForm4;

	long[] get(string name, int i) { return (long[])GetType().GetField(name + i).GetValue(this); }

	// Writes the sent parties into the player's forms; a full replace also empties the parties not sent.
	public void update(bool replace)
	{
		PlayerInfo player = DataManager.user.player;
		for (int i = 0; i < (int)JobModeType.MAX && i < player.forms.Length; i++)
		{
			long[] main = get("mainForm", i);
			if (main == null)
			{
				if (replace) player.forms[i] = new PartyForm();
				continue;
			}
			PartyForm f = new PartyForm();
			fill(f.mainForm, main);
			fill(f.subForm, get("subForm", i));
			fill(f.supMainForm, get("supMainForm", i));
			fill(f.supSubForm, get("supSubForm", i));
			player.forms[i] = f;
		}
	}

	static void fill(long[] dst, long[] src)
	{
		for (int i = 0; src != null && i < dst.Length && i < src.Length; i++) dst[i] = src[i];
	}

	// Empties party i.
	public void remove(int i)
	{
		foreach (string n in new[] { "mainForm", "subForm", "supMainForm", "supSubForm" }) GetType().GetField(n + i).SetValue(this, null);
		PlayerInfo player = DataManager.user.player;
		if (i < player.forms.Length) player.forms[i] = new PartyForm();
	}
}
