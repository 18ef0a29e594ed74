// A row of the casino quest list (CasinoListItem): the time-attack quest, its level and stage, the tickets an entry
// takes and the user's best time (1/100 s, 0: none).
public class CasinoData
{
	public int quest_id;
	public string quest_name;
	public int quest_lv;
	public string quest_stage;
	public int ticket_num;
	public int best_time;
}
