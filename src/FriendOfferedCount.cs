// How many users offered friendship, and until when the count is current.
public class FriendOfferedCount
{
	public int cnt;
	public int validtime;
}
