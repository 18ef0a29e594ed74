// Bits of the hit effects a fighter shows (BattleParam.effectFlag).
[System.Flags]
public enum EFFECT_FLAG
{
	FIRE	= 1 << 0,
	ICE		= 1 << 1,
	POISON	= 1 << 2,
	SLOW	= 1 << 3,
	BLIND	= 1 << 4,
}
