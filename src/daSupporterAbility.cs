// Supporter abilities from the master "supporterskill", by ability id.
public class daSupporterAbility
{
	public supAbilityParameter[] list;

	public void clear() { list = null; }
	public void SortList() { MasterList.Sort(list, a => a.ability_id); }
	public supAbilityParameter get(int abilityId) { return MasterList.Find(list, a => a.ability_id, abilityId); }
}
