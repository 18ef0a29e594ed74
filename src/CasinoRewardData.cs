// The roulette of a time-attack quest: the slots of each roulette and the times (1/100 s) to reach gold and silver.
public class CasinoRewardData
{
	public RewardData[] gold;
	public RewardData[] silver;
	public RewardData[] copper;
	public int gold_time;
	public int silver_time;
	public int ticket_num;		// casino tickets (ItemCode.TICKET_03) an entry takes
}
