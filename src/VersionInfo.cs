// Versions of the master tables from GAME_DATA "version"; bundleinfo is the time the file list was fetched.
public class VersionInfo
{
	public int charainfo, motionlist, weaponlist, skilllist, episodeinfo, questdigest, worldinfo, itemlist, booklist;
	public int missionlist, repeatmissionlist, battleinfo, bossinfo, supporterskill, homelist, various;
	public int bundleinfo;
}
