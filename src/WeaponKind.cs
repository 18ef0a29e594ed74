// The kind of a weapon ("type" of weaponParameter and weaponReinforce).
public enum WeaponKind
{
	NONE = -1,
	SWORD = 0,
	AXE = 1,
	MACE = 2,
	BOW = 3,
	EVIL = 4,
	HOLY = 5,
	FIST = 6,
	GUN = 7,
	RIFLE = 8,
	OTHER = 9,
	ALL = 10,
}
