// Bits of the elements a fighter is weak to (BattleParam.weakFlag).
[System.Flags]
public enum WEAK_FLAG
{
	FIRE	= 1 << 0,
	ICE		= 1 << 1,
}
