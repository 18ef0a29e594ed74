using System.Collections.Generic;
using UnityEngine;

// The lottery's bar list: a bar (BarIconItem, named Bar_<area>_<place>) for each open place of the world's open areas, with a cursor
// on the current one. A tapped bar goes to the target as OnClickBar(BarIconItem), the back button (Btn_CloseBar) as OnClickBack.
public class PanelSelectBar : MonoBehaviour
{
	public UIGrid _grid;
	public GameObject _cursor;
	public UIButton _btnBack;

	public bool _IsInitEnd;

	GameObject _target;
	int _worldID = -1;
	readonly List<BarIconItem> _bars = new List<BarIconItem>();

	void Awake()
	{
		UIEventListener.Get(_btnBack.gameObject).onClick += go => _target.SendMessage("OnClickBack");
	}

	public void Init(GameObject target, int worldID, int areaID, int placeID)
	{
		_target = target;
		if (worldID != _worldID) {
			_worldID = worldID;
			foreach (BarIconItem b in _bars) Destroy(b.gameObject);
			_bars.Clear();
			GameObject prefab = Resources.Load("2D/Prefab/Lottery/BarIconItem") as GameObject;
			foreach (daAreaInfo area in DataManager.map.getAreas()) {
				if (area.worldId != worldID || !area.enable || area.isCapped || area.places == null) continue;
				foreach (daPlaceInfo place in area.places) {
					if (!place.enable) continue;
					GameObject go = NGUITools.AddChild(_grid.gameObject, prefab);
					go.name = "Bar_" + place.areaId + "_" + place.placeId;
					BarIconItem bar = go.GetComponent<BarIconItem>();
					bar.Init(gameObject, place);
					_bars.Add(bar);
				}
			}
			_grid.Reposition();
		}
		SetCursor(areaID, placeID);
		_IsInitEnd = true;
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void DisableBarCursor()
	{
		_cursor.SetActive(false);
	}

	void SetCursor(int areaID, int placeID)
	{
		BarIconItem bar = _bars.Find(b => b.GetAreaID() == areaID && b.GetPlaceID() == placeID);
		_cursor.SetActive(bar != null);
		if (bar != null) _cursor.transform.position = bar.transform.position;
	}

	void OnSelectBar(BarIconItem bar)
	{
		SetCursor(bar.GetAreaID(), bar.GetPlaceID());
		_target.SendMessage("OnClickBar", bar);
	}
}
