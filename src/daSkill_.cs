// The master "skilllist" as read from JSON.
public class daSkill_
{
	public skillParameter[] skilllist;

	public void ToObject(daSkill obj) { obj.list = skilllist; }
}
