using System.Collections.Generic;
using UnityEngine;

// The tutorial's talk (prefab "2D/Prefab/Tutorial/Panel_Tutorial"): one chapter of a drama, a line a tap on the window (Tutorial_Window),
// the speaker's face, a touch block over the screen and a pointer. In the drama text "#N" starts chapter N (lines before any belong
// to chapter 0) and "@word" names the chapter's pointer keyword.
public class PanelTutorialDialog : MonoBehaviour
{
	public GameObject _window;
	public UILabel _text;
	public UITexture _face;
	public GameObject _touchBlock;
	public GameObject _pointer;

	readonly List<string> _lines = new List<string>();
	string _keyword = "";
	int _line;
	bool _end;
	GameObject _target;

	void Awake()
	{
		UIEventListener.Get(_window).onClick += go => Next();
		_window.SetActive(false);
		_pointer.SetActive(false);
	}

	public void LoadDramaData(string text, string chapter)
	{
		_lines.Clear();
		_keyword = "";
		string cur = "0";
		foreach (string raw in text.Split('\n')) {
			string line = raw.Trim();
			if (line.StartsWith("#")) cur = line.Substring(1).Trim();
			else if (cur != chapter || line.Length == 0) continue;
			else if (line.StartsWith("@")) _keyword = line.Substring(1).Trim();
			else _lines.Add(line.Replace("\\n", "\n"));
		}
		_face.mainTexture = Resources.Load("2D/Texture/Tutorial/tut_fortuneteller") as Texture2D;
	}

	public bool IsTextureReady()
	{
		return _face.mainTexture != null;
	}

	// Shows the talk from its first line; target gets the pointer keyword.
	public void StartEvent(GameObject target)
	{
		_target = target;
		_window.SetActive(true);
		_end = false;
		_line = -1;
		Next();
	}

	public bool IsEnd()
	{
		return _end;
	}

	void Next()
	{
		if (_end) return;
		_line++;
		if (_line < _lines.Count) _text.text = _lines[_line];
		else _end = true;
	}

	// Hides the talk; with toPointer the talk leads on to its pointer: the target gets SetPointerIcon(keyword).
	public void HidePanel(bool toPointer = false)
	{
		_window.SetActive(false);
		_end = false;
		if (toPointer && _target != null) _target.SendMessage("SetPointerIcon", _keyword);
	}

	public void EnableTouchBlock(bool enable)
	{
		_touchBlock.SetActive(enable);
	}

	// The pointer at pos (panel pixels), mirrored on x or y, or turned a quarter.
	public void SetPointer(Vector2 pos, bool flipX, bool flipY, bool turn)
	{
		_pointer.SetActive(true);
		_pointer.transform.localPosition = new Vector3(pos.x, pos.y, _pointer.transform.localPosition.z);
		_pointer.transform.localScale = new Vector3(flipX ? -1f : 1f, flipY ? -1f : 1f, 1f);
		_pointer.transform.localRotation = Quaternion.Euler(0f, 0f, turn ? 90f : 0f);
	}
}
