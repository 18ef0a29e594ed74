// The tips file as read from JSON ({"tips":[...]}); AddToObject adds its lines to the table.
public class daTips_
{
	public string[] tips;

	public void AddToObject(daTips target) { if (tips != null) target.list.AddRange(tips); }
}
