// A weapon evolve card of the master "weaponlist" (weaponevolve): it turns a weapon into evol_dst.
public class weaponEvolve
{
	public int id;
	public string name;
	public int rarity = 1;
	public int evol_dst;		// weapon id it evolves into
	public int rank_limit;		// the base weapon needs at least this rank
	public int[] usable;		// character ids that may use it; empty: anyone

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
