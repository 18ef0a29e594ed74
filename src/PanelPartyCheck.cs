/*
 * Shows the pre-battle panel where the player picks which party formation to sortie with.
 * Initialize fills the quest header and builds one PartySelItem for each formation that has at
 * least one member. _listIdx maps each formation index to its position in that list, or to -1.
 * BringIn must follow Initialize; it opens the panel, focuses the remembered formation and checks
 * the quest's entry limit. Horizontal drags on the info panel step through the list, moving a
 * SpringPanel and updating the arrows and the limit warning. Decide and cancel disable input and
 * report to the parent through SendMessage, and the panel destroys itself when its closing tween
 * ends.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelPartyCheck : MonoBehaviour {
	public SpringPanel	_springPanel;
	public UIGrid		_gridPartyItems;
	public UITweener	_tweener;
	public UILabel		_startLabel;
	public UIButton		_startButton;
	public UIButton		_backButton;
	public UIButton		_partyButton;
	public GameObject	_nullQuestInfo;
	public UITexture	_questIcon;
	public TweenScale	_tweenText;
	public GameObject	_nullLv;
	public UILabel		_txtQuestName;
	public UILabel		_txtQuestLv;
	public UILabel		_txtField;
	public GameObject	_arrowLeft;
	public GameObject	_arrowRight;
	public PanelPartyWarning 	_panelPartyWarning;
	private List<PartySelItem>	_partySelItems;
	private GameObject	_parent;
	/// <summary>
	/// Grid cell width, read after Reposition; the list scrolls by whole cells.
	/// </summary>
	private float		cellSizeX;
	/// <summary>
	/// Maps a formation index to a list position, or to -1 for a formation with no members. E.g.
	/// with formation 1 empty, formations 0, 1 and 2 map to 0, -1 and 1.
	/// </summary>
	private int[]		_listIdx;
	private int			_curPartyIdx;
	private bool		_enableFlick;
	private Vector2		_flickStartPos;
	private bool		_disableInput;
	private LimitBattleData	_limitEntry;
	private int 		_curTxtIdx;		// 表\示中のフィールドテキストを区別するインデックス

	void Awake () {
		// Hidden until BringIn, so the panel can be filled through Initialize first.
		gameObject.SetActive(false);
		_parent = null;
		_partySelItems = new List<PartySelItem>();
		_curPartyIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
		_disableInput = false;
		_listIdx = new int[PartyManager._maxPartySetNum];
		if ( SequenceManager.IsTutorial() )
		{
			_partyButton.gameObject.SetActive(false);
		} else {
			_partyButton.gameObject.SetActive(true);
		}
		_panelPartyWarning.Hide();
		_limitEntry = null;
	}

	void OnEnable () {
		// The drag handlers are attached only while the panel is active and are removed in
		// OnDisable.
		FingerGestures.OnFingerDragBegin 	+= PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove 	+= PartyCheck_OnFingerDragMove;
	}

	void OnDisable () {
		FingerGestures.OnFingerDragBegin 	-= PartyCheck_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove 	-= PartyCheck_OnFingerDragMove;
	}

	public void Initialize ( MapTextureManager texManager, GameObject parent, QuestDigest selectedQuest, BossParam selectedRaid )
	{
		_parent = parent;
		// The header is filled for either a quest or a raid boss; with neither, the info block is
		// hidden.
		if ( selectedQuest != null || selectedRaid != null )
		{
			_nullQuestInfo.SetActive(true);

			// クエストアイコン取得
			Texture2D tex = texManager.GetSelectedQuestIcon();
			// The blank placeholder icon counts as no icon.
			if ( tex != null && tex.name != "cha_2d_icon_Blank" )
			{
				_questIcon.enabled = true;
				_questIcon.mainTexture = tex;
				_questIcon.MarkAsChangedLite();
			} else {
				_questIcon.enabled = false;
			}

			// フィールド名取得
			string fieldName = string.Empty;
			// A raid takes precedence when both are given. It supplies a name and level but no
			// field name, so the field text stays empty.
			if ( selectedRaid != null ) {
				_txtQuestName.text = selectedRaid.name;
				_txtQuestLv.text = selectedRaid.lv.ToString();
			} else if ( selectedQuest != null ) {
				// Route quests show a fixed label instead of a name and hide the icon.
				if ( selectedQuest.kind == QuestKind.Route ) {
					_txtQuestName.text = Localization.instance.Get("ID_UI_ROUTE_BATTLE");
					_questIcon.enabled = false;
				} else {
					_txtQuestName.text = selectedQuest.name;
				}
				_txtQuestLv.text = selectedQuest.difficulty.ToString();
				// The field name comes from the background of the current step, and only when the
				// step index falls inside bg_list.
				if ( selectedQuest.stepCurrent >= 0 && selectedQuest.bg_list != null ) {
					int curStep = selectedQuest.stepCurrent;
					if ( curStep < selectedQuest.bg_list.Length )
					{
						fieldName = DataManager.battleinfo.GetBgName( selectedQuest.bg_list[curStep] );
					}
				}
			}

			_txtField.text = fieldName;
			_nullLv.SetActive(true);
			_txtField.gameObject.SetActive(false);
			_curTxtIdx = 0;
			// With a field name, the tween starts after 2 seconds and TweenTxt then alternates the
			// level and field lines; without one, the level line stays shown.
			if ( fieldName.Length > 0 ) {
				_tweenText.enabled = true;
				_tweenText.ResetForward();
				_tweenText.delay = 2.0f;
				_tweenText.Play(true);
			} else {
				_tweenText.enabled = false;
			}

			_limitEntry = null;
			if ( selectedQuest != null && selectedQuest.entry_limited != null ) {
				_limitEntry = selectedQuest.entry_limited;
			}
		}
		else {
			_nullQuestInfo.SetActive(false);
		}

		// 出撃できるか否か確かめるためにキャラ数を数える
		int partySetNum = DataManager.user.player.forms.Length;
		int[] charaNum = new int[partySetNum];
		PartyForm form = null;
		// Counts the members of each formation, where negative slots are empty, e.g. slots {5, -1,
		// 8} give 2.
		for ( int i=0; i<partySetNum; i++ ){
			form = DataManager.user.player.GetPartyForm(i);
			charaNum[i] = 0;
			for ( int j=0; j<form.mainForm.Length; j++ )
			{
				if ( form.mainForm[j] < 0 ){
					continue;
				}
				charaNum[i]++;
			}
		}

		// パーティ選択肢生成
		GameObject AddChildObj	= null;
		PartySelItem item		= null;
		int idx					= 0;
		GameObject parentObj	= _gridPartyItems.gameObject;
		GameObject resObj		= Resources.Load("2D/Prefab/Map/PartySelItem") as GameObject;
		for ( int i=0; i<partySetNum; i++ )
		{
			// Formations without members get no list item and map to -1.
			if ( charaNum[i] == 0 ){
				_listIdx[i] = -1;
				continue;
			}
			AddChildObj	= NGUITools.AddChild( parentObj, resObj );
			// Items are named by formation index, not by list position.
			AddChildObj.name = "PartySelItem_" + i;
			item = AddChildObj.GetComponent<PartySelItem>();
			// For a quest with a fixed helper, every item gets that helper; otherwise each item
			// gets the currently selected helper.
			if ( selectedQuest != null && selectedQuest.isExistFixedHelper ) {
				item.Initialize( texManager, i, selectedQuest.getFixedHelperData() ,selectedQuest.entry_limited);
			} else {
				LimitBattleData limitEntry = null;
				if ( selectedQuest != null && selectedQuest.entry_limited != null ) {
					limitEntry = selectedQuest.entry_limited;
				}
				item.Initialize( texManager, i, DataManager.battle.selectedHelper ,limitEntry);
			}
			_partySelItems.Add(item);
			_listIdx[i] = idx;
			idx++;
		}
		_gridPartyItems.Reposition();
		cellSizeX = _gridPartyItems.cellWidth;
		// With a single formation there is nothing to flick to, so both arrows are hidden.
		if ( _partySelItems.Count == 1 )
		{
			_arrowLeft.SetActive(false);
			_arrowRight.SetActive(false);
		}

		_startLabel.text = Localization.instance.Get("ID_UI_START_BATTLE");
		_curPartyIdx = 0;
		_enableFlick = false;
		_flickStartPos = Vector2.zero;
	}

	public void BringIn ()
	{
		gameObject.SetActive(true);
		// Runs before the limit check below because it sets _curPartyIdx.
		SetupPartySelect();

		_tweener.Play(true);
		_startButton.isEnabled = true;
		_backButton.isEnabled = true;
		if ( _partyButton.gameObject.activeSelf ){
			_partyButton.isEnabled = true;
		}
		_disableInput = false;

		// 現在選択してるパーティが制限条件を満たしているかを確認
		int partyListIdx = _listIdx[_curPartyIdx];
		// The start button is disabled while the focused formation fails the quest's entry limit.
		if ( _limitEntry != null && !_partySelItems[partyListIdx].IsLimitEntryOK() ){
			SetLimitWarning(true);
		} else {
			SetLimitWarning(false);
		}
	}

	public void Dismiss ()
	{
		// Closes only from the open state, so a second call while already closing does nothing.
		if ( _tweener.direction != AnimationOrTween.Direction.Forward ){
			return;
		}
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if ( _partyButton.gameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		_tweener.Play(false);
	}

	public bool IsExitBtnActive ()
	{
		if ( !gameObject.activeSelf )			return false;
		// The back button is disabled while closing or after a decision, which makes this false.
		if ( !_backButton.isEnabled )			return false;
		return true;
	}

	private void SetupPartySelect ()
	{
		// 現在選択してるパーティインデックスを取得
		if ( !SequenceManager.IsTutorial() )
		{
			// パーティ編成画面から遷移してきていたらそちらを優先する
			if ( SeqParty._targetPartyIdx >= 0 ) {
				_curPartyIdx = SeqParty._targetPartyIdx;
			} else {
				_curPartyIdx = PlayerPrefs.GetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref);	// 前回開いたパーティで選択
			}
			// 空きパーティだったらメインパーティを表\示する
			PartyForm partyForm = DataManager.user.player.GetPartyForm(_curPartyIdx);
			// A disabled formation is replaced by the first enabled one; if none is enabled, the
			// index is kept.
			if ( !partyForm.isEnable ) {
				for ( int i=0; i<DataManager.user.player.PartyFormMax; i++ )
				{
					if ( DataManager.user.player.GetPartyForm(i).isEnable ) {
						_curPartyIdx = i;
						break;
					}
				}
			}
		}
		int partyListIdx = _listIdx[_curPartyIdx];
		// A formation with no members falls back to the player's current formation, and that
		// choice is saved for next time.
		if ( partyListIdx < 0 ) {
			int partyIdx = DataManager.user.player.nowFormIdx;		// メインパーティを表\示
			PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, partyIdx);
			_curPartyIdx = partyIdx;
			partyListIdx = _listIdx[partyIdx];
		}

		SetFocus(partyListIdx);
		for ( int i=0; i<_partySelItems.Count; i++ ){
			_partySelItems[i].SetCharaIcon();
		}
	}

	private void SetFocus ( int listIdx ) {
		// ピントを合わせたパーティインデックス中央表\示
		Vector3 target = _springPanel.target;
		// The panel moves left one cell per list position, e.g. position 2 with 300-wide cells
		// targets x -600.
		target.x = -1 * listIdx * cellSizeX;
		_springPanel.target = target;
		_springPanel.enabled = true;

		// 矢印の表\示制御
		if ( _partySelItems.Count > 1 )
		{
			// Arrows show only toward neighbours that exist: no left arrow at the first item, no
			// right arrow at the last.
			if      ( listIdx == 0 ) {
				_arrowLeft.SetActive(false);
				_arrowRight.SetActive(true);
			} else if ( listIdx == _partySelItems.Count-1 ) {
				_arrowLeft.SetActive(true);
				_arrowRight.SetActive(false);
			} else {
				_arrowLeft.SetActive(true);
				_arrowRight.SetActive(true);
			}
		}
	}

	private void TweenEventReceiver() {
		// Fires when a tween finishes; only the closing, reverse play destroys the panel.
		if ( _tweener.direction != AnimationOrTween.Direction.Forward ) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}

	private void OnClickDecide ()
	{
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if ( _partyButton.gameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;

		// 出撃メンバーが確定した時点でセーブする
		SeqParty._targetPartyIdx = -1;
		PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, _curPartyIdx);

		// 確定送信
		_parent.SendMessage("OnClickPartyDecide", _curPartyIdx);
	}

	private void OnClickCancel ()
	{
		_startButton.isEnabled = false;
		_backButton.isEnabled = false;
		if ( _partyButton.gameObject.activeSelf ){
			_partyButton.isEnabled = false;
		}
		_disableInput = true;
		SeqParty._targetPartyIdx = -1;
		_parent.SendMessage("OnClickPartyCancel");
	}

	private void OnClickParty ()
	{
		// 再生
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// パーティ編成シーケンスへ遷移
		SeqParty._targetPartyIdx = _curPartyIdx;
		SequenceManager.ChangeSequence( "Party" );
	}

	private void PartyCheck_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos) {
		// Flicking needs at least two items and input that is not locked.
		if ( _partySelItems.Count <= 1 || _disableInput ) {
			_enableFlick = false;
			return;
		}

		// フリック開始場所がドラッグできる場所か確認
		RaycastHit hit = UICamera.lastHit;
		// Only drags that start on the collider named InfoPanel can flick.
		if ( hit.collider == null || hit.collider.name != "InfoPanel" ) {
			_enableFlick = false;
			return;
		}
		_enableFlick = true;
		_flickStartPos = fingerPos;
	}

	private void PartyCheck_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)  {
		if ( !_enableFlick ) {
			return;
		}
		
		float slideX = fingerPos.x - _flickStartPos.x;
		// A horizontal move of more than 10 units triggers one step and then turns flicking off
		// until the next drag begins, so one drag moves at most one item.
		if ( Mathf.Abs(slideX) > 10.0f ) {
			FlickPartyList( (int)slideX );
			_enableFlick = false;
		}
	}

	private void FlickPartyList ( int direction )
	{
		int addIdx = 0;
		int curPartyIdx = _listIdx[_curPartyIdx];
		// A positive (rightward) drag goes to the previous item and a leftward one to the next. At
		// the ends the method just returns, e.g. a rightward drag at position 0 does nothing.
		if ( direction > 0 ) {
			addIdx = curPartyIdx - 1;
		} else {
			addIdx = curPartyIdx + 1;
		}
		if ( addIdx < 0 || addIdx >= _partySelItems.Count ){
			return;
		}
		// Converts the list position back to a formation index through the item.
		_curPartyIdx = _partySelItems[addIdx].GetPartyIdx();

		// 移動先の場所にピントを合わせる
		Vector3 target = _springPanel.target;
		target.x = -1 * addIdx * cellSizeX;
		_springPanel.target = target;
		_springPanel.enabled = true;

		// 矢印の表\示制御
		if ( _partySelItems.Count > 1 )
		{
			if      ( addIdx == 0 ) {
				_arrowLeft.SetActive(false);
				_arrowRight.SetActive(true);
			} else if ( addIdx == _partySelItems.Count-1 ) {
				_arrowLeft.SetActive(true);
				_arrowRight.SetActive(false);
			} else {
				_arrowLeft.SetActive(true);
				_arrowRight.SetActive(true);
			}
		}

		// 制限があるか確認して必要に応じて警告を表\示する
		if ( _limitEntry != null && !_partySelItems[addIdx].IsLimitEntryOK() ){
			SetLimitWarning(true);
		} else {
			SetLimitWarning(false);
		}
	}


	/**
	 * 警告ウィンドウ表\示指\示
	 */
	private void SetLimitWarning ( bool set )
	{
		if ( set ) {
			_panelPartyWarning.SetWarning( _limitEntry );
			// 戦闘開始ボタン制限
			_startButton.isEnabled = false;
			_startButton.UpdateColor( false, true );
		} else {
			_panelPartyWarning.Hide();
			// 戦闘開始ボタン制限解除
			_startButton.isEnabled = true;
			_startButton.UpdateColor( true, true );
		}
	}


	/**
	 * 情報を切り替え
	 */
	private void TweenTxt () {
		if ( _tweenText.direction == AnimationOrTween.Direction.Forward )
		{
			// Each forward finish swaps between the level line (0) and the field line (1) and
			// plays back with no delay. Each reverse finish restarts forward after 2 seconds.
			_curTxtIdx++;
			_curTxtIdx %= 2;
			if ( _curTxtIdx == 0 )
			{
				_nullLv.SetActive(true);
				_txtField.gameObject.SetActive(false);			
			} else {
				_nullLv.SetActive(false);
				_txtField.gameObject.SetActive(true);
			}
			_tweenText.ResetForward(false);
			_tweenText.delay = 0.0f;
			_tweenText.Play(false);
		} else {
			_tweenText.ResetForward();
			_tweenText.delay = 2.0f;
			_tweenText.Play(true);
		}
	}
}
