// The reward texts of a defeated raid boss (/raid/record).
public class RaidRecord
{
	public string result;		// breakdown
	public string title;		// reward total
	public string defeatBonus;
}
