// A weapon of the master "weaponlist".
public class weaponParameter
{
	public int id;
	public WeaponKind type;
	public int rank;
}
