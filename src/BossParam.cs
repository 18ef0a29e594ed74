// A raid boss: its enemy id, level and name (the name comes from the character master).
public class BossParam
{
	public int boss_eneid;
	public int lv;
	public string name;
}
