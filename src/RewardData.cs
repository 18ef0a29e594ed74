// A slot of the roulette: what it gives, and how often it has paid out.
public class RewardData
{
	public int id;
	public TreasureKind type;
	public int val;
	public bool limited;		// can only be won once
	public int pay_out;
}
