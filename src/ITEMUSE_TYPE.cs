// What pays for a recovery or a continue: an item or soul stones.
public enum ITEMUSE_TYPE
{
	USE_STONE = 0,
	USE_ITEM = 1,
}
