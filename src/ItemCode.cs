// Item ids: the index into PlayerInfo.item and ItemTreasureBox._itemIconName.
public enum ItemCode
{
	STAMINA_01 = 1,
	GUTS_01 = 2,
	REVIVAL_01 = 3,
	STAMINA_02 = 4,		// fever item of the cover event
	GUTS_02 = 5,
	REVIVAL_02 = 6,
	TICKET_01 = 7,
	TICKET_02 = 8,
	TICKET_03 = 9,
	COIN_01 = 10,
	COIN_02 = 11,
	COIN_03 = 12,
	RING_01 = 13,
	STATUE_01 = 14,
	COIN_04 = 15,
	STAMINA_03 = 16,	// cuts the stamina cost
	STRENGTH_01 = 17,
	STRENGTH_02 = 18,
	STRENGTH_03 = 19,
}
