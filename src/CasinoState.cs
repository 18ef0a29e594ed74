/*
 * Shows the player's ticket count, capped at 999, and opens a web information dialog from an info
 * button that can be hidden. A flag stops a second dialog from opening until the first one's close
 * callback clears it.
 */
using UnityEngine;

public class CasinoState : MonoBehaviour {

#region Constants

    static int _TicketMaxNum = 999;

#endregion


    public GameObject _btnInfo;

    /// <summary>
    /// チケット枚数表示
    /// </summary>
    public UILabel _tickeNumLabel;

    int _ticketNum;
    string _time;

    bool _isInfoOpen;

    void Awake()
    {
    }

    /// <summary>
    /// 依存データの初期化
    /// </summary>
    public void Initialize() {
        _tickeNumLabel.text = "0枚";
        _ticketNum = 0;
        _time = string.Empty;
        _isInfoOpen = false;
    }

    /// <summary>
    /// チケット枚数の更新
    /// </summary>
    public void SetTicketNum(int ticket_num) {

        // The label is rewritten only when the value changes; values above 999 are stored and
        // shown as 999, so SetTicketNum(1500) shows "999枚".
        if (_ticketNum != ticket_num) {

            _ticketNum = ticket_num;

            if (_ticketNum > _TicketMaxNum) {
                _ticketNum = _TicketMaxNum;
            }

            _tickeNumLabel.text = _ticketNum.ToString() + "枚";
        }
    }

    /// <summary>
    /// インフォボタンの非表示設定
    /// </summary>
    /// <param name="hide">インフォボタン非表示状態にする</param>
    public void HideInfoButton( bool hide)
    {
        _btnInfo.SetActive( !hide );
    }

    /// <summary>
    /// インフォボタン押下時処理
    /// </summary>
    void OnTapInfo()
    {
        // Taps are ignored while a dialog opened here is still open.
        if(_isInfoOpen)
        {
            return;
        }

        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");        
        _isInfoOpen = true;

        GameObject prefab = (GameObject)Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web"));
        prefab.name = "Panel_Web";

        PanelWebDialog webDialog = prefab.GetComponent<PanelWebDialog>();
        string title = "【限时轮盘情报！】";

        webDialog.SetWebViewDialog((sel) =>
        {
            DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));

            // Unity's overloaded equality treats a destroyed component as null, so the callback
            // returns early if this object is gone.
            if (this == null)
            {
                return;
            }

            // Webビューを閉じる
            webDialog.Dismiss(true);
            webDialog = null;

            // フラグを落とす
            _isInfoOpen = false;

            //バナーを黒く塗りつぶす
            DataManager.session.setNewsShown();

        }
        , title
        , DataManager.accessor.getWebURL("web/time_attack")
        );


    }
}
