// Session state: the user id given at login and whether the news page was shown this session.
public class daSession
{
	public int uid;
	public bool newsShown;

	public void setNewsShown() { newsShown = true; }
}
