// Bits of a fighter's action mask (BattleParam.Aparam).
[System.Flags]
public enum ACTION_FLAG
{
	KNOCKBACK		= 1 << 0,	// pushed back by hits
	HITSTOP			= 1 << 1,	// a hit stops its motion
	MULTIHITGURD	= 1 << 2,	// guards multi-hit bullets
	DEFPHYSICS		= 1 << 3,	// resists physical hits
	DEFMAGIC		= 1 << 4,	// resists magic hits
	WARRIOR			= 1 << 5,	// its NORMAL-job hits count as a warrior's
}
