// A skill or ability of the master "skilllist"; what the params mean depends on the ability.
public class skillParameter
{
	public int skillid;
	public string name;
	public string text;
	public ABILITY_TYPE ability;
	public float param0, param1, param2, param3, param4, param5, param6;
	public int iParam0;
	public long flag;
	public int skilltype = -1;			// SKILL_TYPE of an active skill; -1: none
	public int cost;					// mana the skill takes
}
