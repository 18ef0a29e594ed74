// A weapon of the master "weaponlist".
public class weaponParameter
{
	public int id;
	public WeaponKind type;
	public int rank;
	public long flag;					// ATTACK_FLAG mask its hits carry (an element)
	public int skillid;					// its ability of the master "skilllist"; 0: none
}
