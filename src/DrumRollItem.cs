using UnityEngine;

// One choice of a DrumRoll (prefab "DrumRollItem_Short" and the like): its index and text; a tap goes to the drum.
public class DrumRollItem : MonoBehaviour
{
	public UILabel _label;

	DrumRoll _roll;
	int _index;

	public void Initialize(DrumRoll roll, int index, string text)
	{
		_roll = roll;
		_index = index;
		SetText(text);
	}

	public void SetText(string text)
	{
		_label.text = text;
	}

	public int GetIndex()
	{
		return _index;
	}

	public string GetText()
	{
		return _label.text;
	}

	void OnClick()
	{
		if (_roll != null) _roll.OnItemTap(this);
	}
}
