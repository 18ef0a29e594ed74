// How a rarity limit compares ("compare" of LimitBattleData.LimitParam).
public enum LimitParamType
{
	equal = 0,
	over = 1,
	under = 2,
}
