// A weapon smelt card of the master "weaponlist" (weaponsmelt).
public class weaponSmelt
{
	public int id;
	public string name;
	public int rarity = 1;

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
