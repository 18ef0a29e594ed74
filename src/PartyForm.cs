// One party: card idx of its four main and two sub members and of each member's supporter; -1 is an empty slot.
public class PartyForm
{
	public long[] mainForm = { -1, -1, -1, -1 };
	public long[] subForm = { -1, -1 };
	public long[] supMainForm = { -1, -1, -1, -1 };
	public long[] supSubForm = { -1, -1 };

	// A party can go out when it has a main member.
	public bool isEnable
	{
		get { if (mainForm != null) foreach (long i in mainForm) if (i >= 0) return true; return false; }
	}

	public PartyForm DeepCopy()
	{
		PartyForm f = new PartyForm();
		f.mainForm = (long[])mainForm.Clone();
		f.subForm = (long[])subForm.Clone();
		f.supMainForm = (long[])supMainForm.Clone();
		f.supSubForm = (long[])supSubForm.Clone();
		return f;
	}
}
