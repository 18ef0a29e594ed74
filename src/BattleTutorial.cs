using UnityEngine;

// The tutorial battle's guide: it loads the chapter's talk while the battle loads, and at the won result tells about
// the friend request before the result panel offers it.
public class BattleTutorial : MonoBehaviour
{
	PanelTutorialDialog _panel;
	bool _talked, _waitFriend;

	void Start()
	{
		GameObject parent = InterfaceManager.Get().GetBattleGUI()._parentResult;
		_panel = NGUITools.AddChild(parent, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject).GetComponent<PanelTutorialDialog>();
		TextAsset text = Resources.Load("Data/Drama/main0-Cv01") as TextAsset;
		_panel.LoadDramaData(text != null ? text.text : string.Empty, TutorialManager.GetCurrentChapterNo().ToString());
		_panel.EnableTouchBlock(false);
	}

	public bool IsLoading()
	{
		return _panel == null || !_panel.IsTextureReady();
	}

	void Update()
	{
		if (!_talked && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.ResultWin) {
			_talked = _waitFriend = true;
			_panel.StartEvent(gameObject);
		}
		if (_waitFriend && _panel.IsEnd()) {
			_panel.HidePanel();
			_waitFriend = false;
			BattleManager.Get().SetStartReqFriend();
		}
	}

	// True until the talk before the friend request is over.
	public bool IsWaitReqFriend()
	{
		return !_talked || _waitFriend;
	}
}
