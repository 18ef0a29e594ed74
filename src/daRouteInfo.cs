// A route between two places of an area; route quests are fought on its background.
public class daRouteInfo
{
	public int from;
	public int to;
	public int battleBg;
}
