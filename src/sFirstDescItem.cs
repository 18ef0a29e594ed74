// A first-time explanation: its title and text, and the user flag that marks it read.
public struct sFirstDescItem
{
	public string title;
	public string message;
	public USER_FLAGS flag;
}
