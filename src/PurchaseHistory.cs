// Stone purchases of this month against the monthly limit of the user's age.
public class PurchaseHistory
{
	public bool verified;		// the age was given
	public int month_total;
	public int month_limit;		// 0: no limit
}
