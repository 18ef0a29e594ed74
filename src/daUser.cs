// The signed-in user: the player, friend lists and their cache times, purchase history, transfer account.
public class daUser
{
	public PlayerInfo player;
	public FriendInfo[] friendList = new FriendInfo[0];
	public FriendInfo[] offeredList;			// users who offered friendship
	public FriendOfferedCount offeredCount;
	public int FriendListExpire;				// server time until which friendList is current
	public int OfferedListExpire;
	public PurchaseHistory purchaseHistory;
	public UserAccount account;

	public bool isFriend(int uid)
	{
		if (friendList != null) foreach (FriendInfo f in friendList) if (f.uid == uid) return true;
		return false;
	}

	public void ClearProgress()
	{
		player = null;
		friendList = new FriendInfo[0];
		offeredList = null;
		offeredCount = null;
		FriendListExpire = OfferedListExpire = 0;
		purchaseHistory = null;
		account = null;
	}
}
