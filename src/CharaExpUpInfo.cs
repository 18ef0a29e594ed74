// A character exp-up campaign from GAME_DATA "expup".
public class CharaExpUpInfo
{
	public float rate = 1f;
	public int event_start;
	public int event_end;
}
