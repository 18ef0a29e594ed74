// A fighter's state; each maps to a motion (CharaBehavior.getFirstMotionState).
public enum eCharaState
{
	None = 0,
	Walk,
	Wait,
	Attack,
	SpAttack,
	Shot,
	SpShot,
	Guard,
	Stun,
	ColliHit,
	DamageS,
	DamageL,
	Dead,
	Win,
	Skill,
	Extra,
	SkillAccumulate,
	// Other names used for standing still (DragMarker, baseBehavior.AdjustPosition).
	WAIT = Wait,
	Stand = Wait,
}
