using System;
using System.Collections.Generic;
using UnityEngine;

// A drum of choices (one column of a drum-roll panel). The snapped item sits in the middle; tapping another
// item turns the drum to it (changeIndexCallback), tapping the snapped one chooses it: the target gets
// callbackName with the item.
public class DrumRoll : MonoBehaviour
{
	const float ItemHeight = 40f;

	public Action<DrumRoll, DrumRollItem> changeIndexCallback;

	readonly List<DrumRollItem> _items = new List<DrumRollItem>();
	GameObject _target;
	string _callbackName;
	int _index;

	public void Initialize(List<string> items, int index, GameObject target, string callbackName, string itemPrefabPath = "2D/Prefab/Common/DrumRollItem")
	{
		_target = target;
		_callbackName = callbackName;
		foreach (DrumRollItem item in _items) Destroy(item.gameObject);
		_items.Clear();
		GameObject prefab = Resources.Load(itemPrefabPath) as GameObject;
		for (int i = 0; i < items.Count; i++)
		{
			GameObject obj = NGUITools.AddChild(gameObject, prefab);
			obj.name = string.Format("{0}_{1:D2}", name, i);
			DrumRollItem item = obj.GetComponent<DrumRollItem>();
			item.Initialize(this, i, items[i]);
			_items.Add(item);
		}
		BringIn(index);
	}

	public void BringIn(int index)
	{
		gameObject.SetActive(true);
		Snap(index);
	}

	// Hides the drum; tween: shrinking first.
	public void Dismiss(bool tween)
	{
		if (!tween || !gameObject.activeInHierarchy) { gameObject.SetActive(false); return; }
		TweenScale.Begin(gameObject, 0.15f, Vector3.one * 0.01f).onFinished = t => { gameObject.SetActive(false); transform.localScale = Vector3.one; };
	}

	public void SetItemText(int index, string text)
	{
		if (index >= 0 && index < _items.Count) _items[index].SetText(text);
	}

	// The item in the middle, or null for an empty drum.
	public DrumRollItem GetSnappedItem()
	{
		return _items.Count == 0 ? null : _items[_index];
	}

	// Turns the drum so that the item of index (kept in range) is in the middle.
	void Snap(int index)
	{
		_index = Mathf.Clamp(index, 0, Mathf.Max(0, _items.Count - 1));
		for (int i = 0; i < _items.Count; i++) _items[i].transform.localPosition = new Vector3(0f, (_index - i) * ItemHeight, 0f);
	}

	public void OnItemTap(DrumRollItem item)
	{
		if (item.GetIndex() == _index)
		{
			if (_target != null) _target.SendMessage(_callbackName, item, SendMessageOptions.DontRequireReceiver);
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		Snap(item.GetIndex());
		if (changeIndexCallback != null) changeIndexCallback(this, item);
	}
}
