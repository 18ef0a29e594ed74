// Weapons from the master "weaponlist" with the evolve, reinforce and smelt cards, by id.
public class daWeapon
{
	public weaponParameter[] weaponlist;
	public weaponEvolve[] weaponevolve;
	public weaponReinforce[] weaponreinforce;
	public weaponSmelt[] weaponsmelt;

	/// <summary>
	/// Drops all four tables together, so a reload must set each of them again.
	/// </summary>
	public void clear() { weaponlist = null; weaponevolve = null; weaponreinforce = null; weaponsmelt = null; }

	/// <summary>
	/// Sorts each of the four tables by id, the same key the lookups below pass to MasterList.Find.
	/// </summary>
	public void SortList()
	{
		MasterList.Sort(weaponlist, w => w.id);
		MasterList.Sort(weaponevolve, w => w.id);
		MasterList.Sort(weaponreinforce, w => w.id);
		MasterList.Sort(weaponsmelt, w => w.id);
	}

	/// <summary>
	/// Each lookup searches only its own table, so the same number can name different entries as a
	/// weapon or as an evolve, reinforce or smelt card.
	/// </summary>
	public weaponParameter get(int id) { return MasterList.Find(weaponlist, w => w.id, id); }
	public weaponEvolve getEvolve(int id) { return MasterList.Find(weaponevolve, w => w.id, id); }
	public weaponReinforce getReinforce(int id) { return MasterList.Find(weaponreinforce, w => w.id, id); }
	public weaponSmelt getSmelt(int id) { return MasterList.Find(weaponsmelt, w => w.id, id); }
}
