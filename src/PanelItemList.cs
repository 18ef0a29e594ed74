/*
 * Builds a scrollable NGUI list of the player's soul stones and held items, and turns taps on its
 * rows into info or use-confirmation dialogs. InitItemList reuses the ItemListItem rows already in
 * _listItems, adds rows from a Resources prefab when more are needed and destroys leftovers, so it
 * can be called again after each item use to bring the list back in step. OnTapItem picks a dialog
 * by item code; usable items go through UseRecoverItem, whose confirm callback calls RecoverAP,
 * RecoverSoul or UseItem for the server round trip. Those server callbacks dismiss the shared
 * _commonDialog, null the field and rebuild the list. Both dialog fields are created lazily and
 * reset to null on close, so the next Create call builds a fresh dialog.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PanelItemList : MonoBehaviour {
    [SerializeField]
    public GameObject _msgItemNone = null;
    [SerializeField]
    public UIDraggablePanel _dragPanel = null;
    [SerializeField]
    public UIGrid _listRoot = null;
    [SerializeField, HideInInspector]
    private PanelCommonDialog _commonDialog = null;
    [SerializeField, HideInInspector]
    private PanelWebDialog _webDialog = null;
    [SerializeField, HideInInspector]
    private List<ItemListItem> _listItems = null;

    /// <summary>
    /// Starts with an empty row list and no dialog, so the first InitItemList instantiates every
    /// row it needs.
    /// </summary>
    private void Awake() {
        this._commonDialog = null;
        this._listItems= new List<ItemListItem>();
    }

    public void InitItemList() {
        var _soulCount = DataManager.user.player.soulStone;
        var _items = DataManager.user.player.item;
        GameObject _cloneObject = null;
        ItemListItem _cloneListItem = null;
        // Row count before this pass; rows at or past this index are new, and the cleanup loop
        // below uses it to find stale rows.
        int _listItemCount = this._listItems.Count;
        int _itemCount = 0;
        var _root = this._listRoot.gameObject;
        // Loaded at most once per call, and only when a row actually has to be created.
        GameObject _itemListPrefab = null;

        // The soul stone row always takes slot 0, so item rows start at _itemCount 1 in that case.
        if (_soulCount > 0) {
            if (_listItemCount == 0) {
                if (_itemListPrefab == null) {
                    _itemListPrefab = Resources.Load("2D/Prefab/Option/ItemListItem") as GameObject;
                }
                _cloneObject = NGUITools.AddChild(_root, _itemListPrefab);
                _cloneObject.name = "ItemListItem_00";
                _cloneListItem = _cloneObject.GetComponent<ItemListItem>();
                this._listItems.Add(_cloneListItem);
            }
            else {
                _cloneListItem = this._listItems[0];
            }
            _cloneListItem.InitSoulStone(this.gameObject, _soulCount);
            _itemCount++;
        }
        // The array index doubles as the item id: it is passed to InitItem and compared against
        // ItemCode values, and index 0 is never listed.
        for (int i = 1; i < _items.Length; ++i) {
            // Indices 10, 11 and 12 are never listed, whatever the count.
            if (i == 10 || i == 11 || i == 12) {
                continue;
            }
            // STAMINA_02 is hidden unless DataManager.cover exists and isOpen is true.
            if (i == (int)(ItemCode.STAMINA_02) && (DataManager.cover == null || DataManager.cover.isOpen == false)) {
                continue;
            }
            // The statue row is shown even with a zero count while onStatueAffect is set.
            bool onStatueAffect = (i == (int)(ItemCode.STATUE_01) && DataManager.user.player.onStatueAffect == true);
            if (_items[i] > 0 || onStatueAffect == true) {
                // Reuses the row at the current slot if one exists, otherwise appends a new one,
                // so rows keep their order across refreshes.
                if (_itemCount >= _listItemCount) {
                    if (_itemListPrefab == null) {
                        _itemListPrefab = Resources.Load("2D/Prefab/Option/ItemListItem") as GameObject;
                    }
                    _cloneObject = NGUITools.AddChild(_root, _itemListPrefab);
                    // Zero-padded to three digits, e.g. the eighth row (_itemCount 7) becomes
                    // ItemListItem_007.
                    _cloneObject.name = string.Format("ItemListItem_{0:D3}", _itemCount);
                    _cloneListItem = _cloneObject.GetComponent<ItemListItem>();
                    this._listItems.Add(_cloneListItem);
                }
                else {
                    _cloneListItem = this._listItems[_itemCount];
                }
                _cloneListItem.InitItem(this.gameObject, i, _items[i]);
                _itemCount++;
            }
        }
        // Walks backwards so RemoveAt never shifts an index still to be visited; e.g. 5 old rows
        // and 3 listed entries destroys indices 4 then 3. If rows were added this pass, _itemCount
        // exceeds _listItemCount and nothing runs.
        for (int i = _listItemCount - 1; i >= _itemCount; --i) {
            UnityEngine.GameObject.DestroyImmediate(this._listItems[i].gameObject);
            this._listItems.RemoveAt(i);
        }
        // Nothing to show: hide the grid and show the empty message instead.
        if (_itemCount == 0) {
            this._listRoot.gameObject.SetActive(false);
            this._msgItemNone.SetActive(true);
        }
        else {
            this._msgItemNone.SetActive(false);
            this._listRoot.gameObject.SetActive(true);
            // The grid is laid out before the drag panel resets its scroll position, so the reset
            // works on the final row layout.
            this._listRoot.Reposition();
            this._dragPanel.DisableSpring();
            this._dragPanel.ResetPosition();
        }
    }

    /// <summary>
    /// Soul stones get their own dialog; other rows are routed by item code, and codes not handled
    /// by the switch open nothing.
    /// </summary>
    private void OnTapItem(ItemListItem item) {
        if (true == item.IsSoulStone()) {
            this.SetStoneInfo(item);
        }
        else {
            ItemCode itemCode = (ItemCode)(item.GetItemId());
            switch (itemCode) {
                case ItemCode.STAMINA_01:
                case ItemCode.GUTS_01:
                case ItemCode.STAMINA_02:
                case ItemCode.GUTS_02:
                // All five recovery items share one path; GUTS_02 falls through to the final else
                // and uses the GUTS_01 description text.
                case ItemCode.STAMINA_03:
                    {
                        string effectInfo = Localization.instance.Get("ID_DESC_STAMINA_USE");
                        if (itemCode == ItemCode.STAMINA_01)
                            effectInfo += Localization.instance.Get("ID_DESC_STAMINA_01");
                        else if (itemCode == ItemCode.STAMINA_02)
                            effectInfo += Localization.instance.Get("ID_DESC_STAMINA_02");
                        else if (itemCode == ItemCode.STAMINA_03)
                            effectInfo += "恢复少许AP哟！\n\n";
                        else if (itemCode == ItemCode.GUTS_01)
                            effectInfo += "可以恢复３点魂力的不可思议的果实。\n\n";
                        else
                            effectInfo += Localization.instance.Get("ID_DESC_GUTS_01");
                        // Usable items go to the confirm-use dialog. Unusable ones get an info
                        // dialog that shows the gauge as it is (now/max).
                        if (item.IsUseable()) {
                            this.UseRecoverItem(item, effectInfo);
                        }
                        else {
                            // An unusable AP item shows the current AP as now/max, and STAMINA_02
                            // adds a note when no fever is active.
                            if (itemCode == ItemCode.STAMINA_01 || itemCode == ItemCode.STAMINA_02 || itemCode == ItemCode.STAMINA_03) {
                                int _paramAPMax = DataManager.user.player.staminaMax;
                                effectInfo += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_AP"), DataManager.user.player.staminaNow.ToString(), _paramAPMax.ToString());
                                if (itemCode == ItemCode.STAMINA_02 && DataManager.cover.feverMode == FeverType.None)
                                    effectInfo += Localization.instance.Get("ID_MSG_NOW_NOT_FEVERTIME");
                            }
                            else {
                                int _paramSOULMax = DataManager.user.player.powerMax;
                                effectInfo += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_SOUL"), _paramSOULMax.ToString(), _paramSOULMax.ToString());
                            }
                            this.SetItemInfo(item, effectInfo);
                        }
                    }
                    break;
                case ItemCode.REVIVAL_01:
                case ItemCode.REVIVAL_02:
                    {
                        // Revival items only show information; there is no use path from this
                        // list.
                        string effectInfo = Localization.instance.Get("ID_DESC_REVIVAL");
                        this.SetItemInfo(item, effectInfo);
                    }
                    break;
                case ItemCode.TICKET_01:
                case ItemCode.TICKET_02:
                case ItemCode.TICKET_03:
                    {
                        // All three ticket codes share one description.
                        string effectInfo = Localization.instance.Get("ID_DESC_TICKET");
                        this.SetItemInfo(item, effectInfo);
                    }
                    break;
                case ItemCode.RING_01:
                    {
                        // Info only; the ring has no use path here.
                        string effectInfo = Localization.instance.Get("ID_DESC_RING_01");
                        this.SetItemInfo(item, effectInfo);
                    }
                    break;
                case ItemCode.COIN_04:
                    {
                        // Info only, built from literal text rather than a localization key.
                        string msg = "挑战游乐场的时候\n";
                        msg += "可以使用哟！";
                        this.SetItemInfo(item, msg);
                    }
                    break;
                case ItemCode.STATUE_01:
                    {
                        string timeInfo = string.Empty;
                        // exp_up is treated as seconds and shown in its largest whole unit,
                        // truncated by integer division: 90000 gives 1 day, 7200 gives 2 hours,
                        // 1800 gives 30 minutes.
                        int expUp = DataManager.config.exp_up;
                        if (expUp >= (3600 * 24))
                            timeInfo = System.Convert.ToString(expUp / (3600 * 24)) + Localization.instance.Get("ID_UI_DAILY");
                        else if (expUp >= 3600)
                            timeInfo = System.Convert.ToString(expUp / 3600) + Localization.instance.Get("ID_UI_TIME");
                        else
                            timeInfo = System.Convert.ToString(expUp / 60) + Localization.instance.Get("ID_UI_DURING_MINUTE");
                        string effectInfo = StrFormat.Replace(Localization.instance.Get("ID_DESC_STATUE_01"), timeInfo);
                        // A usable statue goes to the confirm dialog with a blank line after the
                        // description; otherwise it shows info only.
                        if (item.IsUseable()) {
                            effectInfo += "\n\n";
                            this.UseRecoverItem(item, effectInfo);
                        }
                        else {
                            this.SetItemInfo(item, effectInfo);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Info dialog with one button; whatever result comes back, closing plays the touch sound,
    /// clears the shared dialog slot and re-enables the tapped row's button.
    /// </summary>
    private void SetItemInfo(ItemListItem item, string msg) {
        this.CreateCommonDialog();
        this._commonDialog.SetCommonDialog((bool ret) => {
            // Unity's overloaded == makes this true once the component is destroyed, so the
            // callback does nothing if the panel died while the dialog was open.
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            this._commonDialog.Dismiss(true);
            this._commonDialog = null;
            item.EnableButton(true);
            return;
        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
        this._commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }

    /// <summary>
    /// The OK button just closes; the cancel button, labelled as history, returns false and opens a
    /// web dialog with the soul stone page after the common dialog is closed.
    /// </summary>
    private void SetStoneInfo(ItemListItem item) {
        string msg = Localization.instance.Get("ID_DESC_SOULSTONE");
        this.CreateCommonDialog();
        this._commonDialog.SetCommonDialog((bool ret) => {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
            this._commonDialog.Dismiss(true);
            this._commonDialog = null;
            item.EnableButton(true);
            if (ret == false) {
                this.CreateWebDialog();
                // The web dialog's callback only dismisses it and clears its field, so the next
                // history tap creates a new one.
                this._webDialog.SetWebViewDialog((bool sel) => {
                    DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                    if (this == null) return;
                    this._webDialog.Dismiss(true);
                    this._webDialog = null;
                    return;
                }, Localization.instance.Get("ID_UI_SOULSTONE_HISTORY"), DataManager.accessor.getWebURL("web/support/stone_info"));
            }
        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
        this._commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
        this._commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_HISTORY"));
    }

    /// <summary>
    /// Builds the confirm text in order: effect description, fever note for STAMINA_02, the "use
    /// item" line with the item name, then the current AP or soul gauge.
    /// </summary>
    private void UseRecoverItem(ItemListItem item, string effectInfo) {
        int itemId = item.GetItemId();
        string msg = effectInfo;
        // Records the fever state when the dialog is built; the confirm callback compares it with
        // the state at confirm time.
        bool fever = false;
        if (itemId == (int)ItemCode.STAMINA_02) {
            if (DataManager.cover.feverMode == FeverType.GreatFever) {
                msg += Localization.instance.Get("ID_MSG_GREAT_FEVER");
                fever = true;
            }
            else if (DataManager.cover.feverMode == FeverType.Fever) {
                msg += Localization.instance.Get("ID_MSG_FEVER");
                fever = true;
            }
        }
        // GetJosa picks one of the two given particle forms to follow the item name.
        msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_USER_ITEM"), DataManager.item.GetName(itemId), DataManager.item.GetName(itemId).GetJosa("을", "를"));
        if (itemId == (int)ItemCode.STAMINA_01 || itemId == (int)ItemCode.STAMINA_02 || itemId == (int)ItemCode.STAMINA_03) {
            int _paramAPNow = DataManager.user.player.staminaNow;
            int _paramAPMax = DataManager.user.player.staminaMax;
            msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_AP"), _paramAPNow.ToString(), _paramAPMax.ToString());
            if (itemId == (int)ItemCode.STAMINA_02 && !fever)
                msg += Localization.instance.Get("ID_MSG_NOW_NOT_FEVERTIME");
        }
        else if (itemId == (int)ItemCode.GUTS_01 || itemId == (int)ItemCode.GUTS_02) {
            int _paramSOULNow = DataManager.user.player.powerNow;
            int _paramSOULMax = DataManager.user.player.powerMax;
            msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_SOUL"), _paramSOULNow.ToString(), _paramSOULMax.ToString());
        }
        this.CreateCommonDialog();
        this._commonDialog.SetCommonDialog((sel) => {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            if (sel) {
                SoundManager.GetSePlayer().PlaySE("SE_FIX");
                // 体力回復
                if (itemId == (int)ItemCode.STAMINA_01 || itemId == (int)ItemCode.STAMINA_03) {
                    this.RecoverAP(itemId);
                }
                // 魂力回復
                else if (itemId == (int)ItemCode.GUTS_01 || itemId == (int)ItemCode.GUTS_02) {
                    this.RecoverSoul(itemId);
                }
                // 取り返しの付かないアイテムはサーバで確認
                else if (itemId == (int)ItemCode.STAMINA_02 || itemId == (int)ItemCode.STATUE_01) {
                    bool isUsable = item.IsUseable();
                    bool isFever = false;
                    int feverParam = 0;
                    if (itemId == (int)ItemCode.STAMINA_02) {
                        // Fever state is read again at confirm time; feverParam is 1 only when it
                        // matches the state the dialog was built with.
                        isFever = (DataManager.cover != null && DataManager.cover.feverMode != FeverType.None);
                        if (fever == isFever) {
                            feverParam = 1;
                        }
                    }

                    // The statue must still be usable, and STAMINA_02 needs an unchanged fever
                    // state. E.g. dialog built during Fever (fever true), fever ends before
                    // confirm (isFever false): the use is refused with the end-of-fever message.
                    if (itemId == (int)ItemCode.STATUE_01 && isUsable == true
                        || (itemId == (int)ItemCode.STAMINA_02 && fever == isFever)) {
                        this.UseItem(itemId, feverParam);
                    }
                    else { // ローカルと違うのでは利用不可
                        // The confirm dialog is closed before the error window opens, and the
                        // row's button comes back only when that window is acknowledged.
                        this._commonDialog.Dismiss(true);
                        this._commonDialog = null;
                        msg = Localization.instance.Get("ID_MSG_CANT_USE_ITEM_2");
                        if (itemId == (int)ItemCode.STAMINA_02 && !isFever) {
                            msg = Localization.instance.Get("ID_MSG_END_OF_FEVER_TIME");
                        }
                        SequenceManager.SetErrorWindow((isOK) => {
                            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                            if (this == null) return;
                            item.EnableButton(true);
                        }, msg, Localization.instance.Get("ID_UI_OK"), null);
                    }
                }
                // On confirm the dialog stays open here; RecoverAP, RecoverSoul or UseItem dismiss
                // it in their server callbacks.
                return;
            }
            else {
                // Cancel closes the dialog and re-enables the row without any server call.
                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
                this._commonDialog.Dismiss(true);
                this._commonDialog = null;
                item.EnableButton(true);
            }
        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
        this._commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_USE"));
        this._commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_QUIT"));
    }

    /// <summary>
    /// Reuses an open dialog; otherwise instantiates one as a sibling under this panel's parent and
    /// moves it to local z -10.
    /// </summary>
    private void CreateCommonDialog() {
        if (this._commonDialog == null) {
            var commonDialogPrefab = Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject;
            var cloneObject = NGUITools.AddChild(this.transform.parent.gameObject, commonDialogPrefab);
            cloneObject.name = "Panel_Common";
            var _pos = cloneObject.transform.localPosition;
            _pos.z = -10f;
            cloneObject.transform.localPosition = _pos;
            this._commonDialog = cloneObject.GetComponent<PanelCommonDialog>();
        }
    }

    private void CreateWebDialog() {
        if (this._webDialog == null) {
            // Instantiated without a parent, so the web dialog sits at the scene root rather than
            // under this panel.
            GameObject cloneObject = GameObject.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
            cloneObject.name = "Panel_Web";
            this._webDialog = cloneObject.GetComponent<PanelWebDialog>();
        }
    }

    /// <summary>
    /// Shows the progress icon for the server call; the callback hides it, closes the confirm
    /// dialog and rebuilds the list on success so counts reflect the used item.
    /// </summary>
    private void RecoverAP(int useItemID) {
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.recoverAP((DP_RESULT res) => {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            this._commonDialog.Dismiss(true);
            this._commonDialog = null;
            if (res == DP_RESULT.NO_ERROR) {
                // アイテムリストを再取得
                this.InitItemList();
            }
            else {
                // 通信でうまくいかなかった場合は利用不可能
                string ret = Localization.instance.Get("ID_MSG_CANT_AP_RECOVER_BY_ITEM");
                // Full stamina gets its own message; any other failure uses the generic
                // cannot-recover text, and the list is still rebuilt once the error is
                // acknowledged.
                if (res == DP_RESULT.ERR_USER_FULL_STAMINA) {
                    ret = Localization.instance.Get("ID_MSG_AP_MAX");
                }
                SequenceManager.SetErrorWindow((isOK) => {
                    DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                    if (this == null) return;
                    // アイテムリストを再取得
                    this.InitItemList();
                }, ret, Localization.instance.Get("ID_UI_OK"), null);
            }
            return;
        }, ITEMUSE_TYPE.USE_ITEM, useItemID);
    }

    /// <summary>
    /// Same flow as RecoverAP, but through recoverBP and with a soul-full message for
    /// ERR_USER_FULL_POWER.
    /// </summary>
    private void RecoverSoul(int itemId) {
        SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.recoverBP((DP_RESULT res) => {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            this._commonDialog.Dismiss(true);
            this._commonDialog = null;
            if (res == DP_RESULT.NO_ERROR) {
                // アイテムリストを再取得
                this.InitItemList();
            }
            else {
                // 通信でうまくいかなかった場合は利用不可能
                string ret = Localization.instance.Get("ID_MSG_CANT_AP_RECOVER_BY_ITEM");
                if (res == DP_RESULT.ERR_USER_FULL_POWER) {
                    ret = Localization.instance.Get("ID_MSG_SOUL_MAX");
                }
                SequenceManager.SetErrorWindow((isOK) => {
                    DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                    if (this == null) return;
                    // アイテムリストを再取得
                    this.InitItemList();
                }, ret, Localization.instance.Get("ID_UI_OK"), null);
            }
            return;
        }, ITEMUSE_TYPE.USE_ITEM, itemId);
    }

    /// <summary>
    /// Sends the item code and the fever match flag to the server; an ended fever gets its own
    /// message, other failures a generic retry message, and the list is rebuilt in both cases.
    /// </summary>
    private void UseItem(int itemCode, int feverParam) {
        DataManager.accessor.useItem((DP_RESULT res) => {
            SequenceManager.ShowProgressIcon(false);
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
            if (this == null) return;
            this._commonDialog.Dismiss(true);
            this._commonDialog = null;
            if (res == DP_RESULT.NO_ERROR) {
                //  アイテムリストを再取得
                this.InitItemList();
            }
            else {
                string ret = Localization.instance.Get("ID_MSG_ONE_MORE_SELECT");
                // The server can still report the fever as finished even though the local check
                // passed at confirm time.
                if (res == DP_RESULT.ERR_ITEM_FEVER_FINISHED) {
                    ret = Localization.instance.Get("ID_MSG_END_OF_FEVER_TIME");
                }
                SequenceManager.SetErrorWindow((isOK) => {
                    DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                    if (this == null) return;
                    // アイテムリストを再取得
                    this.InitItemList();
                }, ret, Localization.instance.Get("ID_UI_OK"), null);
            }
            return;
        }, itemCode, feverParam);
    }
}
