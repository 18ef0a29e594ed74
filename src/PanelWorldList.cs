using System.Collections.Generic;
using UnityEngine;

// The list of worlds over the home map (the home's pull tab brings it in): a button for each world with released
// areas, "NEXT" on the world of the next main story. A tap opens that world (the shown one: the list goes out).
public class PanelWorldList : MonoBehaviour
{
	public enum SwipeState { In, Out }

	const float ItemHeight = 60f;

	GameObject _items;
	SwipeState _state = SwipeState.Out;

	public void Initialize(int worldId, int nextWorldId)
	{
		if (_items != null) Destroy(_items);
		_items = NGUITools.AddChild(gameObject);
		_items.name = "Null_WorldItems";
		List<int> ids = new List<int>();
		foreach (daAreaInfo area in DataManager.map.getAreas())
			if (area.open >= 0 && !ids.Contains(area.worldId)) ids.Add(area.worldId);
		for (int i = 0; i < ids.Count; i++)
		{
			int id = ids[i];
			daWorldInfo world = DataManager.map.getWorldInfo(id);
			UILabel label = NGUITools.AddChild(_items).AddComponent<UILabel>();
			label.name = string.Format("World_{0:D2}", id);
			label.text = (world == null ? id.ToString() : world.name) + (id == nextWorldId ? " NEXT" : string.Empty);
			label.transform.localPosition = new Vector3(0f, -ItemHeight * i, 0f);
			label.gameObject.AddComponent<UIButton>();
			NGUITools.AddWidgetCollider(label.gameObject);
			UIEventListener.Get(label.gameObject).onClick = go => Select(id);
		}
		BringIn(worldId);
	}

	// Shows the list, the shown world's name highlighted.
	public void BringIn(int worldId)
	{
		gameObject.SetActive(true);
		Swipe(SwipeState.In);
		string shown = string.Format("World_{0:D2}", worldId);
		foreach (UILabel label in _items.GetComponentsInChildren<UILabel>(true)) label.color = label.name == shown ? Color.yellow : Color.white;
	}

	public void Swipe(SwipeState state)
	{
		_state = state;
		if (_items != null) _items.SetActive(state == SwipeState.In);
	}

	public void Dismiss()
	{
		Swipe(SwipeState.Out);
		gameObject.SetActive(false);
	}

	public bool IsPanelIn()
	{
		return gameObject.activeInHierarchy && _state == SwipeState.In;
	}

	void Select(int worldId)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		SeqMap._currentWorldID = worldId;
		NGUITools.FindInParents<PanelHome>(gameObject).SelectWorld(worldId);
	}
}
