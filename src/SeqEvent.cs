using UnityEngine;

// The "Event" sequence: plays a drama's lines (an event's opening, or a quest's ending after its battle), one a
// tap on Btn_Next, then changes to the sequence that SetDramaInfo named.
public class SeqEvent : MonoBehaviour
{
	static daDrama _drama;
	static bool _isEnding;
	static string _nextSequence = "Map";

	public UILabel _text;
	public UIButton _btnNext;

	string[] _lines;
	int _line;

	// The drama's opening, then nextSequence.
	public static void SetDramaInfo(daDrama drama, string nextSequence)
	{
		_drama = drama;
		_isEnding = false;
		_nextSequence = nextSequence;
	}

	// The drama of a quest's chapter (isEnding: its ending lines), then the home.
	public static void SetDramaInfo(int dramaID, int chapter, bool isEnding, daDrama drama)
	{
		_drama = drama ?? new daDrama();
		_drama.dramaID = dramaID;
		_drama.chapter = chapter;
		_isEnding = isEnding;
		_nextSequence = "Map";
	}

	void Start()
	{
		UIEventListener.Get(_btnNext.gameObject).onClick += go => Next();

		_lines = _drama == null ? null : _isEnding ? _drama.ending : _drama.opening;
		if (_drama != null) Debug.Log("[Event] drama " + _drama.dramaID + " chapter " + _drama.chapter + (_isEnding ? " ending" : " opening"));
		_line = -1;
		SequenceManager.FinishTransition();
		Next();
	}

	void Next()
	{
		if (!_btnNext.isEnabled) return;
		_line++;
		if (_lines != null && _line < _lines.Length)
		{
			_text.text = _lines[_line];
			return;
		}
		// the drama is over; after the tutorial's battle the tutorial goes on
		_btnNext.isEnabled = false;
		_drama = null;
		if (_isEnding && TutorialManager.IsTutorialBattle()) TutorialManager.NextTutorialSequence(true);
		else SequenceManager.ChangeSequence(_nextSequence);
	}
}
