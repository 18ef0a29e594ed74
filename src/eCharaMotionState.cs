// A fighter's motion; ToString() is the animation clip name.
public enum eCharaMotionState
{
	MotionNone = 0,
	MotionWalk,
	MotionWait,
	MotionAttack,
	MotionSpAttack,
	MotionShot,
	MotionSpShot,
	MotionGuard,
	MotionStun,
	MotionColliHit,
	MotionDamageS,
	MotionDamageL,
	MotionDead,
	MotionWin,
	MotionSkill,
	MotionExtra,
	MotionSkillAccumulate,
	MotionWaitWarn,		// Wait at low HP (players)
	MotionWalkWarn,		// walk at low HP (players)
}
