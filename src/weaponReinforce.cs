// A weapon reinforce card of the master "weaponlist" (weaponreinforce).
public class weaponReinforce
{
	public int id;
	public string name;
	public int rarity = 1;
	public WeaponKind type;		// the weapon kind it works on, or ALL

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
