// Stand-in for the store's billing delegate (PurchaseDelegate): keeps the purchase status the game reports.
public static class PurchaseDelegate
{
	public enum ePurchaseStatus { NONE, FINISH, FAILED }

	public static ePurchaseStatus Status { get; private set; }

	public static void SetPurchaseStatus(ePurchaseStatus status)
	{
		Status = status;
	}
}
