// A limit-break card of the master "charainfo" (charalimitbreak): it breaks a character of its rarity and job.
public class charaLimitBreakParam
{
	public int id;
	public string name;
	public int rarity = 1;
	public int jobtype;			// 5: all jobs

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
