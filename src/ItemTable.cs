// Item ids that the roulette names by count ("N枚" or "N" + name) rather than "name×N".
public class ItemTable
{
	public enum eTYPE
	{
		KEY = (int)ItemCode.TICKET_03,
		MEDAL = (int)ItemCode.COIN_01,
		RENKIN = (int)ItemCode.COIN_02,
		KOBAN = (int)ItemCode.COIN_03,
	}
}
