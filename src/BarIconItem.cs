using UnityEngine;

// A bar of PanelSelectBar: a place with its gacha. A tap sends OnSelectBar(this) to the panel.
public class BarIconItem : MonoBehaviour
{
	public UILabel _name;

	GameObject _panel;
	int _areaID, _placeID, _gachaID;

	public void Init(GameObject panel, daPlaceInfo place)
	{
		_panel = panel;
		_areaID = place.areaId;
		_placeID = place.placeId;
		_gachaID = place.gacha;
		_name.text = place.name;
	}

	public int GetAreaID() { return _areaID; }

	public int GetPlaceID() { return _placeID; }

	public int GetGachaID() { return _gachaID; }

	void OnClick()
	{
		_panel.SendMessage("OnSelectBar", this);
	}
}
