// What a reward or drop gives ("type" of an item record). chara and card are the same kind.
public enum TreasureKind
{
	gold = 0,
	stone = 1,
	item = 2,
	card = 3,
	chara = card,
	chara_rf = 4,
	chara_lb = 5,
	weapon_rf = 6,
	weapon_ev = 7,
	weapon_sk = 8,
	event_point = 9,
}
