using System.Collections.Generic;
using UnityEngine;

// The drama viewer of the party screen (prefab "2D/Prefab/Scenario/PanelDramaViewer"): plays a quest's drama,
// one line a tap on Btn_Next; a newcomer's drama is its first chapter only.
public class PanelDrama : MonoBehaviour
{
	public UILabel _text;
	public UIButton _btnNext;

	readonly List<string> _lines = new List<string>();
	int _line;
	bool _done;

	void Awake()
	{
		UIEventListener.Get(_btnNext.gameObject).onClick = go => Next();
	}

	public void PlayQuestDrama(int questID, bool isNewComer)
	{
		gameObject.SetActive(true);
		_lines.Clear();
		_line = -1;
		_done = false;
		_text.text = string.Empty;
		_btnNext.isEnabled = false;
		DataManager.accessor.getDramaData((res, dramas) => {
			if (this == null) return;
			foreach (daDrama d in dramas)
			{
				if (isNewComer && d.chapter > 0) continue;
				if (d.opening != null) _lines.AddRange(d.opening);
				if (d.ending != null) _lines.AddRange(d.ending);
			}
			SequenceManager.FinishTransition();
			_btnNext.isEnabled = true;
			Next();
		}, questID);
	}

	void Next()
	{
		_line++;
		if (_line < _lines.Count) { _text.text = _lines[_line]; return; }
		_btnNext.isEnabled = false;
		_done = true;
	}

	public bool IsDramaDone()
	{
		return _done;
	}

	public void ExitEvent()
	{
		_lines.Clear();
		_text.text = string.Empty;
		_done = false;
	}
}
