// An area of the master "worldinfo": its places and the routes between them, and whether the user may enter it.
public class daAreaInfo
{
	public int areaId;
	public int worldId;
	public string name;
	public int rank;				// user level needed to enter
	public int open = -1;			// below 0: not released yet
	public bool enable;				// opened for the user (PLACE_LIST)
	public bool isCapped;			// closed for now although opened
	public daPlaceInfo[] places;
	public daRouteInfo[] routes;

	public daPlaceInfo getPlace(int placeId)
	{
		if (places != null) foreach (daPlaceInfo p in places) if (p.placeId == placeId) return p;
		return null;
	}

	// The route between two places, in either direction.
	public daRouteInfo getRoute(int from, int to)
	{
		if (routes != null) foreach (daRouteInfo r in routes) if ((r.from == from && r.to == to) || (r.from == to && r.to == from)) return r;
		return null;
	}
}
