// One boss skill of the master "bossinfo": the skill type (skillid0) and its parameters.
public class BattleBossSkill
{
	public int skillid;
	public int skillid0;		// SKILL_TYPE; -1: none
	public float skillparam0, skillparam1, skillparam2, skillparam3, skillparam4, skillparam5, skillparam6;
	public long skillflag;
	public int iparam0;
}
