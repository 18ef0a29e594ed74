// How an enemy enters the field ("advent" of an enemy set entry).
public enum ENEMY_ADVENT_TYPE
{
	NORMAL = 0,		// walks in
	FALL,			// drops from above
	DASH,			// rushes in
}
