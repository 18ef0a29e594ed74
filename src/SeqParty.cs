/*
 * Runs the party-editing screen as a small state machine held in _state, switching between the
 * party member list, the list of other cards, a character detail view, a supporter picker and a
 * story-event player. Child panels such as CharaInfo, the supporter picker, the drama viewer, the
 * common dialog and the party drum roll are created lazily under their placeholder objects, then
 * reused. _lastState records where to return when a detail view or picker closes, and _tmpState
 * lets an aborted exit restore the screen. ExitSeqParty is the single exit path; it sends changed
 * formations to the server before switching sequences.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqParty : MonoBehaviour
{
    #region Const

    /// <summary>
    /// Screen modes for _state. Wait blocks input while an exit is pending, and Max marks that a
    /// sequence change has been issued.
    /// </summary>
    private enum DispState
    {
        CardList_Party = 0,
        CardList_Other,
        CharaInfo,
        PlayingEvent,
        SupporterSelect,
        Wait,
        Max,
    }

    #endregion

    #region InspectorParam

    public Transform _uiRoot;
    public Camera _camera;
    public CardResourceManager _resourceManager;
    public PanelPartyList _panelPartyList;
    public PanelCardList _panelCardList;
    public SeqPartyTutorial _partyTutorial;
    public GameObject _nullCharaInfo;
    public GameObject _nullSupporterSelect;
    public GameObject _nullEventPlayer;
    public GameObject _nullCommonDialog;
    public GameObject _nullButtons;
    public UIButton _btnReset;
    public UIButton _btnSwitch;
    public UISprite _txtSwitch;
    public UISprite _txtReset;
    public UISprite _txtMap;
    public UIButton _btnMap;
    public GameObject[] _sideCover;
    public GameObject _nullPartySelDrum;
    public GameObject _fadeBG;
    public UIButton _btnSelectParty;
    public UILabel[] _curPartyType;

    #endregion

    #region Field Param

    private PartyManager _partyManager;
    private CharaInfo _charaInfo;
    private PanelSupporterSelect _supSelector;
    private PanelDrama _dramaPanel;
    private PanelCommonDialog _panelCommon;
    /// <summary>
    /// Current mode, previous mode to return to, and the mode saved by ExitSeqParty so an error
    /// window can put it back.
    /// </summary>
    private DispState _state;
    private DispState _lastState;
    private DispState _tmpState;
    /// <summary>
    /// Together with _curOtherPartyIdx, lets the card list skip a rebuild when it already shows the
    /// same party and list type and no outside member changed.
    /// </summary>
    private bool _isCardListInitialized;
    private int _maxPartyCost;
    private DrumRoll _partySelectRoll;
    private int _curPartyIdx;
    private int _curOtherPartyIdx;

    /// <summary>
    /// Static, so it survives scene changes. A value of 0 or more means the screen was entered for
    /// a specific party, which Start uses instead of the main party and shows the OK label on the
    /// map button.
    /// </summary>
    public static int _targetPartyIdx = -1;

    private readonly string _labelOther = "main_gui_icon_logo_18";
    private readonly string _labelBack = "main_gui_icon_logo_13";
    private readonly string _labelMap = "main_gui_icon_logo_14";
	private readonly string _labelOK  = "main_gui_logo_ok_01";
	
    #endregion

    #region Public Method

    private void Awake()
    {
        _charaInfo = null;
        _supSelector = null;
        _dramaPanel = null;
        _panelCommon = null;
        _partySelectRoll = null;
    }

    private void Start()
    {
        SoundManager.GetBgmPlayer().Play("BGM_MENU");

        // The party index must be chosen before the lists are built, because CreatePartyList and
        // the cost display both read _curPartyIdx.
        _partyManager = new PartyManager();
        if (_targetPartyIdx >= 0)
        {
            _curPartyIdx = _targetPartyIdx;
            _txtMap.spriteName = _labelOK;
        } else {
            _curPartyIdx = _partyManager.MainPartyIdx;
            _txtMap.spriteName = _labelMap;
        }
        _txtMap.MakePixelPerfect();
        _curOtherPartyIdx = _curPartyIdx;

        // The party list is shown first and the card list is only initialised here; its contents
        // are built later by SwitchList or ChangePartyMember, so _isCardListInitialized starts
        // false.
        _panelPartyList.InitPartyList(gameObject, _partyManager);
        _panelPartyList.CreatePartyList(_curPartyIdx);
        _panelCardList.InitCardList(gameObject, _partyManager, PartyManager.ListType.Party_Other);
        _isCardListInitialized = false;
        _panelPartyList.BringIn();
        _panelCardList.Dismiss();
        _maxPartyCost = DataManager.user.player.costMax;
        SetPartyCostInfo();
        _panelCardList.SetCardNumInfo();

        _txtSwitch.spriteName = _labelOther;
        _txtSwitch.MakePixelPerfect();

        _state = DispState.CardList_Party;
        _lastState = _state;

        // During the tutorial every navigation button is disabled so that only the tutorial's
        // scripted taps can move the screen on.
        if (SequenceManager.IsTutorial()) {
            _partyTutorial.StartTutorial();
            _btnReset.isEnabled = false;
            _btnReset.UpdateColor(false, true);
            _btnSwitch.isEnabled = false;
            _btnSwitch.UpdateColor(false, true);
            _btnMap.isEnabled = false;
            _btnMap.UpdateColor(false, true);
            _btnSelectParty.isEnabled = false;
        }

        _curPartyType[0].text = "Party\n" + PartyManager._noStr[_curPartyIdx];
        _curPartyType[1].text = "Party\n" + PartyManager._noStr[_curPartyIdx];

        SetSideCover(true);
    }

    /// <summary>
    /// While a drama plays, this polls for its end; otherwise it handles the Android back key, but
    /// only when no supporter picker, blocking flag, running transition or open common dialog is
    /// present.
    /// </summary>
    private void Update()
    {
        if (_state == DispState.PlayingEvent)
        {
            #region ドラマ再生中
            if (_dramaPanel != null && _dramaPanel.IsDramaDone())
            {
                // _state is set before the fade starts so later frames do not start a second
                // transition; the fade callback then restores the menu music and shows the detail
                // view again.
                _state = DispState.CharaInfo;
                SequenceManager.StartTransition(TransitionType.Fade, () =>
                {
                    SoundManager.GetBgmPlayer().Play("BGM_MENU");

                    _dramaPanel.ExitEvent();
                    _dramaPanel.gameObject.SetActive(false);
                    SetSideCover(true);
                    _charaInfo.Hide(false);
                });
            }
            #endregion
        }
        else
        {
            if (_state != DispState.SupporterSelect && SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() &&
                (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max) &&
                _panelCommon == null)
            {
                // Back closes the innermost layer first, in this order: the sort panel, then the
                // open drum roll (its placeholder collider is enabled only while it is shown), and
                // only then leaves for the map if that button is enabled.
                if (_panelCardList.IsSortListIn()) {
                    _panelCardList.DismissSortPanel();
                } else if (_nullPartySelDrum.collider.enabled) {
                    DismissPartySelDrum();
                } else if (_btnMap.isEnabled) {
                    SoundManager.GetSePlayer().PlaySE("SE_FIX");
                    ExitSeqParty("Map");
                }
            }
        }
    }

    /// <summary>
    /// Releases the detail view, then unloads assets no longer referenced and forces a garbage
    /// collection, since the panels were loaded through Resources.
    /// </summary>
    private void OnDestroy()
    {
        if (_charaInfo != null)
        {
            _charaInfo.Destroy();
            _charaInfo = null;
        }

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Opens the detail view for one member. The view is found under its placeholder or
    /// instantiated from the prefab on first use; if no CharaInfo component is found, the call
    /// returns and the state stays as it was.
    /// </summary>
    public void ShowCardInfo(PartyManager.MemberData memData)
    {
        if (_charaInfo == null)
        {
            Transform existCharaInfo = _nullCharaInfo.transform.FindChild("UI_Root_CharaInfo");
            GameObject tmpObj = null;
            if (existCharaInfo == null)
            {
                tmpObj = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
                tmpObj.name = "UI_Root_CharaInfo";
            }
            else
            {
                tmpObj = existCharaInfo.gameObject;
            }

            CharaInfo[] charaInfo = tmpObj.GetComponentsInChildren<CharaInfo>(true);
            if (charaInfo != null && charaInfo.Length > 0)
            {
                _charaInfo = charaInfo[0];
                _charaInfo.Initialize(_camera, gameObject, CharaInfo.SideMenuType.Party);
            }
            else
            {
                return;
            }
        }

        // Hides whichever list or picker is current. Coming from the supporter picker switches the
        // side menu to the ability type, and _lastState keeps the origin for OnClickExit.
        CharaInfo.SideMenuType menuType = CharaInfo.SideMenuType.Party;
        if (_state == DispState.CardList_Party)
        {
            _panelPartyList.Hide(true);
            if (_partySelectRoll != null) {
                DismissPartySelDrum();
            }
            _nullPartySelDrum.collider.enabled = false;
        }
        else if (_state == DispState.CardList_Other)
        {
            _panelCardList.Hide(true);
        }
        else if (_state == DispState.SupporterSelect)
        {
            _supSelector.Hide();
            menuType = CharaInfo.SideMenuType.Ability;
        }

        CardInfo support = null;
        // A supporter card index of 0 or less means no supporter, so support is passed as null.
        if (memData._supporterCardIdx > 0) {
            if (_state == DispState.CardList_Party || _state == DispState.CardList_Other || _state == DispState.SupporterSelect) {
                support = DataManager.user.player.GetCardInfoByIndex(memData._supporterCardIdx);
            }
        }
        _charaInfo.Show(memData._cardInfo, menuType, support);
        _nullButtons.SetActive(false);
        _lastState = _state;
        _state = DispState.CharaInfo;
    }

    /// <summary>
    /// Opens the supporter picker for the current party, creating it on first use like the detail
    /// view. If no picker component exists, it clears the support target and leaves the state
    /// unchanged.
    /// </summary>
    public void SelectSupporter()
    {
        if (_supSelector == null)
        {
            Transform existSupporterSelector = _nullSupporterSelect.transform.FindChild("Panel_SupporterSelect");
            GameObject tmpObj = null;
            if (existSupporterSelector == null)
            {
                tmpObj = NGUITools.AddChild(_nullSupporterSelect, Resources.Load("2D/Prefab/Party/Panel_SupporterSelect") as GameObject);
                tmpObj.name = "Panel_SupporterSelect";
            }
            else
            {
                tmpObj = existSupporterSelector.gameObject;
            }

            PanelSupporterSelect[] supSel = tmpObj.GetComponentsInChildren<PanelSupporterSelect>(true);
            if (supSel != null && supSel.Length > 0)
            {
                _supSelector = supSel[0];
                _supSelector.Initialize(_uiRoot, gameObject, _partyManager, _resourceManager);
            }
            else
            {
                PartyManager.SetSupportTarget(null);
                return;
            }
        }
        _supSelector.CreateCardList(_curPartyIdx);

        if (_state == DispState.CardList_Party) {
            _panelPartyList.Hide(true);
            if (_partySelectRoll != null) {
                DismissPartySelDrum();
            }
            _nullPartySelDrum.collider.enabled = false;
        }

        _nullButtons.SetActive(false);
        _supSelector.Show();

        _lastState = _state;
        _state = DispState.SupporterSelect;
    }

    /// <summary>
    /// Shows the card list in Party_Select mode. The list is rebuilt when it was never built, other
    /// members changed, a different party was last shown or the list holds another type, and the
    /// change flag is then cleared.
    /// </summary>
    public void ChangePartyMember()
    {
        bool isOtherMemberChanged = _partyManager.IsOtherMemberChanged();
        if (!_isCardListInitialized || isOtherMemberChanged ||
            _curPartyIdx != _curOtherPartyIdx ||_panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Select) {
            _panelCardList.CreateCardList(PartyManager.ListType.Party_Select, _curPartyIdx);
            _curOtherPartyIdx = _curPartyIdx;
            _isCardListInitialized = true;
            _partyManager.ClearChangedFlgOther();
        }

        _panelPartyList.Dismiss();
        _panelCardList.BringIn();

        if (_partySelectRoll != null) {
            DismissPartySelDrum();
        }
        _nullPartySelDrum.collider.enabled = false;
        _btnSelectParty.isEnabled = false;

        _lastState = _state;
        _state = DispState.CardList_Other;
        if (SequenceManager.IsTutorial()) {
            _partyTutorial.OnTapGUI();
        }

        // The reset button only applies to the party list, so it is hidden while cards are listed.
        _btnReset.gameObject.SetActive(false);

        _txtSwitch.spriteName = _labelBack;
        // The back label gets a fixed scale here, while the other label is reset with
        // MakePixelPerfect when switching back.
        _txtSwitch.cachedTransform.localScale = new Vector3(60, 37, 1);
    }

    #endregion

    #region Cost管理

    /// <summary>
    /// Recomputes the current party's total cost and shows it against the player's cost limit read
    /// in Start.
    /// </summary>
    private void SetPartyCostInfo()
    {
        int totalCost = _partyManager.GetTotalPartyCost(_curPartyIdx);

        _panelCardList.SetConstInfo(totalCost, _maxPartyCost);
    }

    #endregion
    
    #region ボタン処理

    private void Switch()
    {
        SwitchList(true);
    }

    /// <summary>
    /// Toggles between the party list and the other-cards list, first clearing any pending change
    /// target. Only these two states act; calling it in any other state does nothing beyond that
    /// clear.
    /// </summary>
    private void SwitchList(bool playSE)
    {
        _partyManager.SetChangeTarget(null);

        switch (_state) {
        case DispState.CardList_Party:   // Party編成
        if (playSE) {
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        }

        // Uses the same rebuild test as ChangePartyMember but for the Party_Other list type, so
        // switching between the two list types always forces a rebuild.
        bool isOtherMemberChanged = _partyManager.IsOtherMemberChanged();
        if (!_isCardListInitialized || isOtherMemberChanged ||
            _curPartyIdx != _curOtherPartyIdx || _panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Other) {
            _panelCardList.CreateCardList(PartyManager.ListType.Party_Other, _curPartyIdx);
            _curOtherPartyIdx = _curPartyIdx;
            _isCardListInitialized = true;
            _partyManager.ClearChangedFlgOther();
        }

        _panelPartyList.Dismiss();
        _panelCardList.BringIn();

        if (_partySelectRoll != null) {
            DismissPartySelDrum();
        }
        _nullPartySelDrum.collider.enabled = false;
        _btnSelectParty.isEnabled = false;

        _lastState = _state;
        _state = DispState.CardList_Other;
        _btnReset.gameObject.SetActive(false);

        _txtSwitch.spriteName = _labelBack;
        _txtSwitch.cachedTransform.localScale = new Vector3(60, 37, 1);
        break;
            case DispState.CardList_Other:   // その他(編成外)
        if (playSE) {
            SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
        }

        // The party list is rebuilt only if members changed while the other list was shown, and
        // the cost is refreshed in every case because swaps change it.
        if (_partyManager.IsPartyMemberChanged()) {
            _panelPartyList.CreatePartyList(_curPartyIdx);
            _partyManager.ClearChangedFlgParty();
        }

        SetPartyCostInfo();

        _panelCardList.Dismiss();
        _panelPartyList.BringIn();

        _lastState = _state;
        _state = DispState.CardList_Party;
        if (SequenceManager.IsTutorial()) {
            _partyTutorial.OnTapGUI();
        } else {
            _btnSelectParty.isEnabled = true;
        }
        _btnReset.gameObject.SetActive(true);
        // The reset button and its label are greyed out when the party has no members, so there is
        // nothing to remove.
        bool exists = _panelPartyList.IsPartyMemberExists();
        _btnReset.isEnabled = exists;
        _btnReset.UpdateColor(exists, true);
        if (exists) {
            _txtReset.color = Color.white;
        } else {
            _txtReset.color = Color.gray;
        }

        _txtSwitch.spriteName = _labelOther;
        _txtSwitch.MakePixelPerfect();
        break;
        }
    }

    private void SetSideCover(bool set)
    {
        for (int i = 0; i < _sideCover.Length; i++) {
            _sideCover[i].SetActive(set);
        }
    }

    /// <summary>
    /// Closes the detail view, and only works while it is open. Returning to the supporter picker
    /// goes through a fade; otherwise the previous list is unhidden at once and the buttons come
    /// back.
    /// </summary>
    private void OnClickExit()
    {
        if (_state != DispState.CharaInfo) {
            return;
        }

        if (_lastState == DispState.SupporterSelect) {
            // 羁绊选择画面
            SequenceManager.StartTransition(TransitionType.Fade, () => {
                _charaInfo.Hide(true);
                _supSelector.Show();

                _state = _lastState;
                // After a return to the picker, _lastState is set to CardList_Party so that
                // closing the picker later lands on the party list.
                _lastState = DispState.CardList_Party;
            });
        } else {
            if (_lastState == DispState.CardList_Party) {
                _panelPartyList.Hide(false);
            } else if (_lastState == DispState.CardList_Other) {
                _panelCardList.Hide(false);
            }
            _nullButtons.SetActive(true);
            _state = _lastState;
            _lastState = DispState.CharaInfo;
        }
    }

    /// <summary>
    /// Closes the supporter picker back to the state it was opened from, resetting the party list's
    /// supporter buttons and refreshing the cost, since a supporter may have changed.
    /// </summary>
    private void OnClickSupporterExit()
    {
        if (_state != DispState.SupporterSelect) {
            return;
        }

        _panelPartyList.ResetSupporterBtn();
        _panelPartyList.Hide(false);

        SetPartyCostInfo();

        _nullButtons.SetActive(true);
        _state = _lastState;
        _lastState = DispState.SupporterSelect;
    }
	
    /// <summary>
    /// The confirm sound is skipped when leaving from the detail view; both paths still go through
    /// the exit checks in ExitSeqParty.
    /// </summary>
    private void OnClickMap()
    {
        if(_state != DispState.CharaInfo) {
            SoundManager.GetSePlayer().PlaySE("SE_FIX");
        }
        ExitSeqParty("Map");
    }

    private void OnClickCompose()
    {
        ExitSeqParty("Compose");
    }

    private void OnClickGo()
    {
        ExitSeqParty("Map");
    }

    private void PlayNewComerDrama(int questID)
    {
        PlayDrama(questID, true);
    }

    private void PlayQuestDrama(int questID)
    {
        PlayDrama(questID, false);
    }

    /// <summary>
    /// Starts a quest or newcomer story from the detail view. Inside the fade callback the view and
    /// side covers are hidden, the drama viewer is created inactive on first use, and the state
    /// becomes PlayingEvent so Update can watch for the end.
    /// </summary>
    private void PlayDrama(int questID, bool isNewComer)
    {
        // BGMのフェードアウトの時間を考慮して，画面遷移開始を即時ではなく0.3s待つ.
        SoundManager.GetBgmPlayer().FadeOut(0.3f);

        SequenceManager.StartTransition(TransitionType.FadeWait, () => {
            _charaInfo.Hide(true);
            SetSideCover(false);

            if (_dramaPanel == null) {
                GameObject tmp_obj = NGUITools.AddChild(_nullEventPlayer,
                    Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject);
                _dramaPanel = tmp_obj.GetComponent<PanelDrama>();
                _dramaPanel.gameObject.SetActive(false);
            }
            _dramaPanel.PlayQuestDrama(questID, isNewComer);
            _state = DispState.PlayingEvent;
        });
    }
    #endregion

    #region ドラムロール
    /// <summary>
    /// Opens the party drum roll, but only while the select button is enabled. The main party's
    /// entry is marked with stars; for example, with MainPartyIdx 1, entry 1 gets the stars and the
    /// others do not.
    /// </summary>
    private void BringPartySelDrum()
    {
        if(! _btnSelectParty.isEnabled) {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

        int mainIdx = _partyManager.MainPartyIdx;

        if (_partySelectRoll == null) {
            GameObject drum = NGUITools.AddChild(_nullPartySelDrum, Resources.Load("2D/Prefab/Common/Panel_DrumRoll") as GameObject);
            drum.name = "Panel_DrumRoll";
            drum.collider.enabled = false;
            _partySelectRoll = drum.GetComponent<DrumRoll>();

            List<string> items = new List<string>(PartyManager._maxPartySetNum);
            string itemStr = string.Empty;
            for (int i=0; i<PartyManager._maxPartySetNum; i++) {
                if (i == mainIdx) {
                    itemStr = "★　Party " + PartyManager._noStr[i] + "　★";
                } else {
                    itemStr = "Party " + PartyManager._noStr[i];
                }
                items.Add(itemStr);
            }

            _partySelectRoll.Initialize(items, _curPartyIdx, gameObject, "SelectParty");
        } else {
            string itemStr = string.Empty;
            for (int i=0; i<PartyManager._maxPartySetNum; i++) {
                if (i == mainIdx) {
                    itemStr = "★　Party " + PartyManager._noStr[i] + "　★";
                } else {
                    itemStr = "Party " + PartyManager._noStr[i];
                }
                _partySelectRoll.SetItemText(i, itemStr);
            }
        }

        _partySelectRoll.BringIn(_curPartyIdx);
        _fadeBG.SetActive(true);
        // The enabled placeholder collider doubles as the marker that the drum is open, which
        // Update and ShowCardInfo check.
        _nullPartySelDrum.collider.enabled = true;
    }

    /// <summary>
    /// Handles a drum choice. Picking the current party just closes the drum.
    /// </summary>
    private void SelectParty(DrumRollItem selectedItem)
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        int idx = selectedItem.GetIndex();
        if (idx == _curPartyIdx) {
            DismissPartySelDrum();
            return;
        }

        // A party that has sub members but no main members may not be left; an error window is
        // shown and the selection is refused.
        if (_partyManager.GetSubMemberNum(_curPartyIdx) > 0 &&
            _partyManager.GetPartyMemberNum(_curPartyIdx) == 0) {
            SequenceManager.SetErrorWindow((ret) => {
                DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                if (this == null) {
                    return;
                }
            }, Localization.instance.Get("ID_MSG_SETUP_MAIN_PARTY"),
            Localization.instance.Get("ID_UI_OK"), null);
            DismissPartySelDrum();
            return;
        }

        _curPartyIdx = idx;
        _curPartyType[0].text = "Party\n" + PartyManager._noStr[_curPartyIdx];
        _curPartyType[1].text = "Party\n" + PartyManager._noStr[_curPartyIdx];
        DismissPartySelDrum();

        // Switching parties rebuilds the list, clears the change flag so the new list does not
        // count as edited, and refreshes the cost, main-party tag and reset button.
        _panelPartyList.CreatePartyList(_curPartyIdx);
        _partyManager.ClearChangedFlgParty();
        SetPartyCostInfo();
        _panelPartyList.SetMainPartyTagState();

        bool exists = _panelPartyList.IsPartyMemberExists();
        _btnReset.isEnabled = exists;
        _btnReset.UpdateColor(exists, true);
        if (exists) {
            _txtReset.color = Color.white;
        } else {
            _txtReset.color = Color.gray;
        }
    }

    private void DismissPartySelDrum()
    {
        if (_partySelectRoll != null) {
            _partySelectRoll.Dismiss(false);
        }

        _fadeBG.SetActive(false);
        _nullPartySelDrum.collider.enabled = false;
    }
    #endregion

    /// <summary>
    /// Wepon変更結果を取得
    /// </summary>
    private void SaveWeaponChange(CardInfo card)
    {
        // Records the card's current weapon in the party manager's weapon change list, which
        // ExitSeqParty turns into the weapon form it sends.
        _partyManager.AddWeaponChangeList(card.idx, card.currentWeapon);
    }

    #region パーティ解散


    /// <summary>
    /// Asks for confirmation before emptying the current party. If only the leader remains, the
    /// dialog offers just an OK button; otherwise it shows Yes and No, plus a warning line when
    /// this is the main party.
    /// </summary>
    private void ClearParty()
    {
        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
        CreateCommonDialog();

        string dialogView = string.Empty;
        string okTxt = string.Empty;
        string cancelTxt = string.Empty;

        if (_panelPartyList.IsReaderOnly()) {
            dialogView = "无法移除领队。\n";
            okTxt = "OK";
        } else {
            dialogView = "移除现在所有的队伍\n";
            if (_curPartyIdx == _partyManager.MainPartyIdx) {
                dialogView += NGUIFontColorTag.red + "※只有领队无法移除[-]" + "\n";
            }
            dialogView += "\n";
            dialogView += "确认吗？";
            okTxt = "是的";
            cancelTxt = "不是";
        }

        _panelCommon.SetCommonDialog((bool ret) => {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) {
                return;
            }

            // The dialog is dismissed and the reference cleared first, so CreateCommonDialog
            // builds a fresh one next time and the Android back check sees no open dialog.
            _panelCommon.Dismiss(true);
            _panelCommon = null;

            if (ret) {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                // RemoveAllPartyMember returns whether anyone is left, such as the leader. Only a
                // fully empty party disables the reset button.
                bool existsMember = _panelPartyList.RemoveAllPartyMember();
                if (! existsMember) {
                    _btnReset.isEnabled = false;
                    _btnReset.UpdateColor(false, true);
                    _txtReset.color = Color.gray;
                }

                SetPartyCostInfo();
                _panelPartyList.SetMainPartyTagState();
            } else {
                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
            }
        }, PanelCommonDialog.TitleType.None, string.Empty, dialogView, true, (cancelTxt.Length > 0));

        _panelCommon.SetOKButtonTxt(okTxt);
        _panelCommon.SetCancelButtonTxt(cancelTxt);
    }

    /// <summary>
    /// Creates the common dialog under its placeholder only when none is held; ClearParty then
    /// fills it.
    /// </summary>
    private void CreateCommonDialog()
    {
        if (_panelCommon == null) {
            GameObject tmp_obj = NGUITools.AddChild(_nullCommonDialog,
                Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
            tmp_obj.name = "Panel_Common";
            _panelCommon = tmp_obj.GetComponent<PanelCommonDialog>();
        }
    }

    #endregion

    #region ネットワーク処理

    /// <summary>
    /// Leaves the screen for the named sequence. _state is set to Wait so input stops, with the old
    /// value kept in _tmpState to restore if the exit is aborted.
    /// </summary>
    private void ExitSeqParty(string nextSeqName)
    {
        _tmpState = _state;
        _state = DispState.Wait;
        // The same rule as in SelectParty applies: sub members with no main members block the
        // exit, and the OK callback restores the state and resets the detail view's static data.
        if (_partyManager.GetSubMemberNum(_curPartyIdx) > 0 &&
            _partyManager.GetPartyMemberNum(_curPartyIdx) == 0) {
            SequenceManager.SetErrorWindow((ret) => {
                DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                if (this == null) {
                    return;
                }
                _state = _tmpState;
                if (_state == DispState.CharaInfo && _charaInfo != null) {
                    _charaInfo.ResetStaticData();
                }
            }, Localization.instance.Get("ID_MSG_SETUP_MAIN_PARTY"),
            Localization.instance.Get("ID_UI_OK"), null);
            return;
        }

        // Going to Compose clears the targeted party, selected quest and helper choice. Otherwise,
        // when the screen was entered for a target, the target follows the party now being shown.
        if (nextSeqName == "Compose") {
            _targetPartyIdx = -1;
            SeqMap._selectedQuestId = -1;
            PanelHelperSelect._isHelperSelected = false;
        } else if (_curPartyIdx >= 0 && _targetPartyIdx >= 0) {
            _targetPartyIdx = _curPartyIdx;
        }

        // All four checks run before the test, so each is evaluated on every exit. Only when none
        // reports a change does the sequence switch without a server call.
        bool formChanged = _partyManager.IsFormationChanged();
        bool lockChanged = _partyManager.IsLockMemberChanged();
        string changeWeaponForm = _partyManager.makeChangeWeaponForm();
        bool supportChanged = _partyManager.ResetSupporterMember();
        if (!formChanged && !lockChanged && (changeWeaponForm.Length == 0) && !supportChanged) {
            SequenceManager.ChangeSequence(nextSeqName);
            _state = DispState.Max;
        } else {
            int selectIdx = _partyManager.MainPartyIdx;
            // Stores the main party index in player preferences under a key that includes the
            // plugin's player prefix.
            PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, selectIdx);

            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.setParties((res) => {
                SequenceManager.ShowProgressIcon(false);
                DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                if (this == null) {
                    return;
                }
                // On success, the local player data is updated with the main party's member, sub
                // and supporter arrays before the sequence changes, so the next screen sees the
                // saved party.
                if (res == DP_RESULT.OK) {
                    DataManager.user.player.UpdatePartyInfo(_partyManager.GetMainMemberArray(selectIdx), _partyManager.GetSubMemberArray(selectIdx),
                        _partyManager.GetSupMainMemberArray(selectIdx), _partyManager.GetSupSubMemberArray(selectIdx));
                    _state = DispState.Max;
                    SequenceManager.ChangeSequence(nextSeqName);
                } else {
                    // In the tutorial, a failed save throws an exception carrying the text
                    // ReturnToTitle instead of showing a retry window.
                    if (SequenceManager.IsTutorial()) {
                        throw new System.Exception("ReturnToTitle");
                    }

                    // The default message chains the network error, the party save failure and a
                    // detail line holding the numeric result code. Two groups of codes replace it
                    // with a more specific text.
                    string nextMsg = Localization.instance.Get("ID_MSG_NETWORK_ERROR") + Localization.instance.Get("ID_MSG_PARTY_SETTING_FAIL") +
                        StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), new string[] { ((int)res).ToString() });

                    if (res == DP_RESULT.ERR_CARD_NOT_HAVE_CARDS) {
                        nextMsg = Localization.instance.Get("ID_MSG_PARTY_MEMBER_EMPTY");
                    }
                    else if (res == DP_RESULT.ERR_SUPPORTER_NOT_ENOUGH_LV ||
                             res == DP_RESULT.ERR_SUPPORTER_NOT_OPEN) {
                        nextMsg = "队伍的设定失败了。\n\n由于没有解放羁绊能力功能\n无法设定羁绊能力。\n解放功能后，请重新设定。";
                    }
                    SequenceManager.SetErrorWindow((r) => {
                        DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                        if (this == null) {
                            return;
                        }
                        _state = _tmpState;
                        if (_state == DispState.CharaInfo && _charaInfo != null) {
                            _charaInfo.ResetStaticData();
                        }
                    }, nextMsg, "OK", null);
                }
            }, _partyManager.MainPartyIdx, _partyManager.setForm, _partyManager.setLocked, _partyManager.setUnlocked, changeWeaponForm);
        }
    }
    #endregion
}
