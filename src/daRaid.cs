// The raid: bosses the user can fight, the one being fought, the soul used, the defeat record.
public class daRaid
{
	public RaidInfo[] raidEventList = new RaidInfo[0];
	public RaidInfo execCurrent;		// the boss of the running raid battle
	public RaidDefeatInfo defeatInfo;
	public RaidRecord record;			// the last defeat's reward text
	public int numBoss;					// bosses waiting in the list
	public bool listEnable;				// the raid list can be opened
	public bool useSuperSoul;			// the raid battle uses the super soul (atk_up)
	public int usingSoul;				// soul spent on the raid battle
	public int ownedBossId = -1;		// a boss found in the last quest
	public int ownedBossLv;

	public void changeOpenFlag(bool open) { listEnable = open; }

	public void setOwnedBoss(int bossID, int lv)
	{
		ownedBossId = bossID;
		ownedBossLv = lv;
	}

	public void ClearProgress()
	{
		raidEventList = new RaidInfo[0];
		execCurrent = null;
		defeatInfo = null;
		record = null;
		numBoss = 0;
		listEnable = useSuperSoul = false;
		usingSoul = 0;
		ownedBossId = -1;
		ownedBossLv = 0;
	}
}
