// Skills from the master "skilllist", by skill id.
public class daSkill
{
	public skillParameter[] list;

	public void clear() { list = null; }
	public void SortList() { MasterList.Sort(list, s => s.skillid); }
	public skillParameter get(int skillid) { return MasterList.Find(list, s => s.skillid, skillid); }
}
