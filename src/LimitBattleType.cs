// What a quest entry limit checks ("category" of LimitBattleData).
public enum LimitBattleType
{
	cost = 0,
	job = 1,
	rarity = 2,
}
