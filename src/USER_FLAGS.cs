// Bits of PlayerInfo.clientFlag: the guides and explanations the user has read.
public enum USER_FLAGS
{
	/// <summary>
	/// Each member is its own bit, from bit 0 up to bit 19 at READ_NAKAMAP, so any mix of them fits
	/// in one int and each is tested with a bitwise and; another flag takes bit 20 to stay
	/// distinct.
	/// </summary>
	READ_DATA_DOWNLOAD			= 1 << 0,
	READ_USER_LVUP				= 1 << 1,
	READ_SCENARIO_GUIDE			= 1 << 2,
	READ_SHOP_GUIDE				= 1 << 3,
	READ_CHARA_QUEST			= 1 << 4,
	READ_LVUP_QUEST				= 1 << 5,
	READ_MEET_QUEST				= 1 << 6,
	READ_MEET_EVENT				= 1 << 7,
	READ_CHAIN_QUEST			= 1 << 8,
	READ_CHAIN_COMBO			= 1 << 9,
	READ_LIMIT_BREAK			= 1 << 10,
	READ_WEAPON_EVOLVE			= 1 << 11,
	READ_WEAPON_REINFORCE		= 1 << 12,
	READ_WEAPON_REIN_OVER_100	= 1 << 13,
	READ_WEAPON_SMELT			= 1 << 14,
	READ_RAID_SYSTEM			= 1 << 15,
	READ_REVIVAL_ITEM			= 1 << 16,
	READ_SUPER_GUTS				= 1 << 17,
	READ_FORTUNE_RING			= 1 << 18,
	READ_NAKAMAP				= 1 << 19,
}
