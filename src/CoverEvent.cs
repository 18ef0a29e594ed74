// The cover (map) event from GAME_DATA "cover": play period, banner period, its area, the fever level.
public class CoverEvent
{
	public int area_id;
	public int event_start;		// play period
	public int event_end;
	public int dist_start;		// banner period, ends after the play period
	public int dist_end;
	public float normal_fever;	// fever above this counts as great fever

	public bool isOpen { get { int now = DataManager.getServerTime(); return dist_start <= now && now < dist_end; } }
}
