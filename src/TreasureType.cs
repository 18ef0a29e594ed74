// The box a drop comes in.
public enum TreasureType
{
	None = 0,
	Normal = 1,
	Silver = 2,
	Gold = 3,
	Max = 4,
}
