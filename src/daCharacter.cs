// Characters from the master "charainfo" with the reinforce and limit-break cards, by card id.
public class daCharacter
{
	public charaParameter[] list;
	public charaReinParam[] reinforce;
	public charaLimitBreakParam[] limitbreak;

	public void clear() { list = null; reinforce = null; limitbreak = null; }

	public void SortList()
	{
		MasterList.Sort(list, c => c.cid);
		MasterList.Sort(reinforce, c => c.id);
		MasterList.Sort(limitbreak, c => c.id);
	}

	public charaParameter get(int cid) { return MasterList.Find(list, c => c.cid, cid); }
	public charaReinParam getReinforce(int id) { return MasterList.Find(reinforce, c => c.id, id); }
	public charaLimitBreakParam getLimitBreak(int id) { return MasterList.Find(limitbreak, c => c.id, id); }

	// The character a variant is made from; 0 when cid is an original or unknown.
	public int getSrcCharaId(int cid)
	{
		charaParameter c = get(cid);
		return c != null ? c.src_cid : 0;
	}
}
