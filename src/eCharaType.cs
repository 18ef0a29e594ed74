// A fighter's side; also the way it faces (PLAYER faces -x, ENEMY +x). ALL: both sides, in queries.
public enum eCharaType
{
	PLAYER = 0,
	ENEMY = 1,
	ALL = 2,
	// Other names the bullet files use for the same sides.
	Ally = PLAYER,
	CHARACTOR = PLAYER,
	Enemy = ENEMY,
}
