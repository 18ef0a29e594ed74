// The user's raid totals from RAID_USER_DATA.
public class RaidDefeatInfo
{
	public int defeat_cnt;
	public int point;
	public int rank;
}
