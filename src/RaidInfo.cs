// A raid boss in the user's list (RAID_BOSS_LIST).
public class RaidInfo
{
	public int boss_id;
	public BossParam boss_param;
	public int hp;				// HP left; 0: defeated, its reward not yet taken
}
