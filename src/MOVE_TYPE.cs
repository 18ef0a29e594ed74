// How a fighter moves on its own: STOP keeps its place, WEAK goes after the opponents (bhMoveWeak).
public enum MOVE_TYPE
{
	STOP = 0,
	WEAK,
}
