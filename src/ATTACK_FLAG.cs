// Bits of an attack's flag mask (skillflag, skillParameter.flag, weapon flags). FIRE and ICE must stay
// 2 and 4: CharaBehavior clears them as raw masks. The WEAPON_ bits follow WeaponKind's order.
[System.Flags]
public enum ATTACK_FLAG : long
{
	MULTIHIT			= 1L << 0,		// hits every target in reach
	FIRE				= 1L << 1,
	ICE					= 1L << 2,
	POISON				= 1L << 3,
	CRACKUP				= 1L << 4,
	SLOW				= 1L << 5,
	BLIND				= 1L << 6,
	BONE				= 1L << 7,
	SILENT				= 1L << 8,
	CURSE				= 1L << 9,
	DOWN				= 1L << 10,
	FREEZE				= 1L << 11,
	MINIMUM				= 1L << 12,
	MAXIMUM				= 1L << 13,
	ISBULLET			= 1L << 14,
	ISAIRSTRIKE			= 1L << 15,
	ISMAGIC				= 1L << 16,
	ISMAGICCIRCLE		= 1L << 17,
	ISPOISON			= 1L << 18,		// a poison tick
	ISCRACKUP			= 1L << 19,		// a crack-up tick
	ISREFLECTION_BULLET	= 1L << 20,
	SHOT_THROUGH		= 1L << 21,
	IGNOREWALL			= 1L << 22,
	GUARD_BREAK			= 1L << 23,
	SHIELD_BREAK		= 1L << 24,
	CANCEL				= 1L << 25,
	WEAPON_SWORD		= 1L << 26,
	WEAPON_AXE			= 1L << 27,
	WEAPON_MACE			= 1L << 28,
	WEAPON_BOW			= 1L << 29,
	WEAPON_EVIL			= 1L << 30,
	WEAPON_HOLY			= 1L << 31,
	WEAPON_FIST			= 1L << 32,
	WEAPON_GUN			= 1L << 33,
	WEAPON_RIFLE		= 1L << 34,
}
