// The raid event period and rules from GAME_DATA "raid".
public class RaidEvent
{
	public int event_start;
	public int event_end;
	public float atk_up = 1f;		// attack rate while super soul is used
	public bool disable_continue;

	public bool isOpen { get { int now = DataManager.getServerTime(); return event_start <= now && now < event_end; } }
	public bool isBefore { get { return DataManager.getServerTime() < event_start; } }
}
