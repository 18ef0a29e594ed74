// A present waiting in the user's present box (PRESENT_LIST); received by idx.
public class PresentInfo
{
	public long idx;
}
