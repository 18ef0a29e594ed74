// A friend, an offer or a helper candidate, with the card it lends.
public class FriendInfo
{
	public int uid;
	public int lasttime;		// last login, server time
	public bool isFriend;
	public CardInfo card;
}
