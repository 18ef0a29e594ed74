// The master "bossinfo" as read from JSON: boss patterns and boss skills.
public class daBattleBossParameter_
{
	public BattleBossPattern_[] pattern;
	public BattleBossSkill[] skill;

	// Adds the entries to the table, the patterns as their protected form.
	public void ToObject(daBattleBossParameter obj)
	{
		if (skill != null) obj.skills.AddRange(skill);
		if (pattern == null) return;
		foreach (BattleBossPattern_ p in pattern)
		{
			BattleBossPattern bp = new BattleBossPattern();
			p.ToObject(bp);
			obj.patterns.Add(bp);
		}
	}
}
