// The account transfer id and until when its password is valid.
public class UserAccount
{
	public string account;
	public int pass_validtime;
}
