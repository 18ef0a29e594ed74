using System;
using System.Collections.Generic;
using MiniJSON;

// Worlds, areas, places and routes from the master "worldinfo" ("world", "area" with its "routes", "place"),
// with the user's flags from PLACE_LIST records.
public class daMap
{
	Dictionary<string, object> _master;
	daWorldInfo[] _worlds = new daWorldInfo[0];
	daAreaInfo[] _areas = new daAreaInfo[0];

	public ItemDetail lastRouteTreasure;	// treasure of the route quest being entered

	public void clear()
	{
		_master = null;
		_worlds = new daWorldInfo[0];
		_areas = new daAreaInfo[0];
	}

	// Builds the areas and puts each place into its area (by areaId).
	public void createAreaInfo(Dictionary<string, object> result)
	{
		_master = result;
		daAreaInfo[] areas = Json.ToObjectArray<daAreaInfo[]>(result["area"]) ?? new daAreaInfo[0];
		daPlaceInfo[] places = Json.ToObjectArray<daPlaceInfo[]>(result["place"]) ?? new daPlaceInfo[0];
		Array.Sort(areas, (a, b) => a.areaId.CompareTo(b.areaId));
		foreach (daAreaInfo a in areas) a.places = Array.FindAll(places, p => p.areaId == a.areaId);
		_worlds = (result.ContainsKey("world") ? Json.ToObjectArray<daWorldInfo[]>(result["world"]) : null) ?? new daWorldInfo[0];
		_areas = areas;
	}

	// Each entry names an areaId and, for a place, a placeId; its other keys are set on that area or place.
	public void updatePlaceFlag(List<object> list)
	{
		foreach (object o in list)
		{
			Dictionary<string, object> node = o as Dictionary<string, object>;
			if (node == null || !node.ContainsKey("areaId")) continue;
			daAreaInfo area = getAreaInfo(int.Parse(node["areaId"].ToString()));
			if (area == null) continue;
			if (node.ContainsKey("placeId")) Json.ToObject(area.getPlace(int.Parse(node["placeId"].ToString())), node);
			else Json.ToObject(area, node);
		}
	}

	public daAreaInfo getAreaInfo(int areaId) { return Array.Find(_areas, a => a.areaId == areaId); }
	public daAreaInfo[] getAreas() { return _areas; }
	public daWorldInfo getWorldInfo(int worldId) { return Array.Find(_worlds, w => w.worldId == worldId); }

	// Back to the master's flags.
	public void ClearProgress()
	{
		lastRouteTreasure = null;
		if (_master != null) createAreaInfo(_master);
	}
}
