// How a fighter fights; with MOVE_TYPE it picks the row of Constants._BehaviorModeArray.
public enum BATTLE_TYPE
{
	SHORT_ATTACK = 0,
	LONG_ATTACK,
	HEAL,
	EXPLOSION,
}
