// The world list (kingdoms) from /world/area_info, sorted by server_order.
public class daWorldAreaInfo
{
	public worldInfo[] _worldInfo;
}
