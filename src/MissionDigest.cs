// A mission of the master "missionlist" / "repeatmissionlist", with the user's progress on it.
// MISSION_LIST records send the progress in the same shape (id, status, crnt, limit_time).
public class MissionDigest
{
	public int id;
	public string sub_id;			// number shown on the icon
	public int quest_id;			// quest it is played in (0: any)
	public MissionType type;
	public string name;
	public string text;
	public int max;					// count to reach
	public MissionStatus status;
	public int crnt;				// count reached
	public int limit_time;			// repeat missions: end of the current term
}
