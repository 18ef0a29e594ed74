// A character reinforce card of the master "charainfo" (charareinforce).
public class charaReinParam
{
	public int id;
	public string name;
	public int rarity = 1;
	public int jobtype;			// the job it works on; 5: all jobs

	public int GetRarityIndex() { return CardInfo.GetRarityIndex(rarity); }
}
