// A world (home town) of the master "worldinfo".
public class daWorldInfo
{
	public int worldId;
	public string name;
}
