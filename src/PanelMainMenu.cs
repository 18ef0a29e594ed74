/*
 * Drives the main-menu bar, which a SpringPosition slides between three positions: peeking from
 * the bottom, fully raised, and off screen. StandBy, BringIn and Dismiss set the spring target and
 * the _isMenuIn and _dismissed flags. When the spring arrives, DoneSpringPosition reads those
 * flags to hide the items or re-enable the pull tab. Update polls player data every frame to
 * refresh the lottery and friend-request badges. Buttons stay disabled for the whole tutorial,
 * which Start checks once.
 */
using UnityEngine;
using System;

public class PanelMainMenu : MonoBehaviour {
	public Camera		_guiCam;
	public GameObject	_nullItems;
	public UIButton[]	_menuButtons;
	public UISprite		_pullTab;
	public GameObject	_lotteryCounter;
	public UILabel		_lotteryNum;
	public GameObject	_friendReqCounter;
	public UILabel		_friendReqNum;
	public GameObject	_shopSaleIcon;
	public Collider		_touchBlock;
	private SpringPosition	_springPos;
	private static readonly Vector3 _targetIn	= new Vector3(0f,  33f, 0f);	// 初期位置通り
	private static readonly Vector3 _targetOut	= new Vector3(0f, -82f, 0f);	// 下からちょっとだけ見えるように
	private bool _isMenuIn	= false;
	private bool _dismissed	= false;
	/// <summary>
	/// Both counters start at -1 so the first Update sees a change and sets the badges.
	/// </summary>
	private int _reqNum		= -1;
	private int _arcanaPt	= -1;

	public enum MainMenuType {
		Party,
		Compose,
		Lottery,
		Friend,
		Shop,
		Menu,
		Max,
	};

	/// <summary>
	/// Indexed by the number after the last underscore of a button's name, in MainMenuType order;
	/// the Menu entry maps to the Option sequence.
	/// </summary>
	private readonly string[] _menuSeqName = {
		"Party",
		"Compose",
		"Lottery",
		"Friend",
		"Shop",
		"Option",
	};

	void Awake () {
		_springPos = gameObject.GetComponent<SpringPosition>();
		// The bar starts parked at the peek position with the spring off, so nothing animates
		// until StandBy, BringIn or Dismiss is called.
		transform.localPosition = _targetOut;
		_springPos.target = _targetOut;
		_springPos.enabled = false;
		_isMenuIn = false;
		_dismissed = false;
		_reqNum = -1;
		_arcanaPt = -1;
	}

	void Start()
	{
		// チュートリアル中はメニュー遷移させない
		foreach ( UIButton btn in _menuButtons )
		{
			if ( SequenceManager.IsTutorial() ){
				btn.isEnabled = false;
				btn.UpdateColor(false,true);
			} else {
				btn.isEnabled = true;
			}
		}
	}
	
	void Update ()
	{
		// アルカナポイント表\示を調整
		// ※カード追加で値が変わる可能性があるのでポーリングで
		// 大目に取るが切り上げる
		int arcanaPt = DataManager.user.player.gachaPt;
		if ( _arcanaPt != arcanaPt ){
			// Number of normal draws the points cover, by integer division, e.g. 250 points at a
			// rate of 100 gives 2; above 10 the badge shows 10+.
			int num = arcanaPt / DataManager.config.normalgacha_rate;
			if ( num > 0 ){
				_lotteryCounter.SetActive(true);
				if ( num > 10 ){
					_lotteryNum.text = "10+";
				} else {
					_lotteryNum.text = num.ToString();
				}
			} else {
				_lotteryCounter.SetActive(false);
			}
			_arcanaPt = arcanaPt;
		}

		// フレンド申請数表示
		int reqNum = 0;
		// A null offeredCount counts as zero requests, which hides the badge.
		if ( DataManager.user.offeredCount != null ){
			reqNum = DataManager.user.offeredCount.cnt;
		}
		if ( _reqNum != reqNum )
		{
			if ( reqNum == 0 ){
				_friendReqCounter.SetActive(false);
			} else {
				_friendReqCounter.SetActive(true);
				// Counts above 99 show as 99+ so they fit the badge.
				if ( reqNum > 99 ){
					_friendReqNum.text = "99+";
				} else {
					_friendReqNum.text = reqNum.ToString();
				}
			}
		}
		
		bool showShopIcon = false;
		if ( _shopSaleIcon.activeSelf != showShopIcon ){
			_shopSaleIcon.SetActive(showShopIcon);
		}
	}
	
	public void StandBy () {
		if ( !_nullItems.activeSelf ){
			_nullItems.SetActive(true);
		}
		_springPos.target = _targetOut;
		_springPos.enabled = true;
		_pullTab.gameObject.SetActive(true);
		_pullTab.enabled = true;
		_isMenuIn	= false;
		_dismissed	= false;
	}

	public void BringIn () {
		if ( !_nullItems.activeSelf ){
			_nullItems.SetActive(true);
		}
		_springPos.target = _targetIn;
		_springPos.enabled = true;
		_pullTab.gameObject.SetActive(true);
		_pullTab.enabled = false;
		_isMenuIn	= true;
		_dismissed	= false;
	}

	public void Dismiss () {
		_pullTab.gameObject.SetActive(false);
		Vector3 outPos = _targetOut;
		// The target is 100 units below the peek position, y -182, which takes the bar fully off
		// screen.
		outPos.y -= 100;
		_springPos.target = outPos;
		_springPos.enabled = true;
		_isMenuIn	= false;
		_dismissed	= true;
	}

	public bool IsMenuIn () {
		return _isMenuIn;
	}

	/// <summary>
	/// True only in the peek state, where the bar is neither raised nor dismissed.
	/// </summary>
	public bool IsMenuStandBy () {
		if ( _isMenuIn ){
			return false;
		}
		if ( _dismissed ){
			return false;
		}
		return true;
	}

	public Vector3 GetMenuPos ( MainMenuType type ) {
		Vector3 ret = _menuButtons[(int)type].transform.localPosition;
		// Button positions are local to the bar, so adding the raised offset of 33 gives each
		// button's position with the menu brought in.
		ret.y += _targetIn.y;
		return ret;
	}

	public GameObject GetMenuBtnObj ( MainMenuType type ) {
		return _menuButtons[(int)type].gameObject;
	}

	private void OnTapPullTab () {
		if ( _isMenuIn ) {
			StandBy();
		} else {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			BringIn();
		}
	}

	private void SelectMenu ( GameObject obj ) {
		// 再生
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// 名前からメニュー時に使用されるSequenceを取得
		string name = obj.name;
		// An unparsable suffix leaves idx at 0 and opens Party; an out-of-range one returns after
		// the sound has already played.
		string numTag = name.Substring( name.LastIndexOf('_') + 1 );
		int idx = 0;
		int.TryParse( numTag, out idx );
		if ( idx < 0 || idx >= _menuSeqName.Length ){
			return;
		}

		// メニュー遷移前の背景音楽が退避対象メインメニュー以外で再生中の場合、フェードアウトさせる
		if ( SoundManager.GetBgmPlayer().GetPlayName() != "BGM_MENU" ) {
			SoundManager.GetBgmPlayer().FadeOut( 0.5f );
		}

		// アルカナ召喚遷移の場合、全体フラグ管理の更新処理を実施
		if ( _menuSeqName[idx] == "Lottery" )
		{
			SeqLottery.SetGlobalMode();
		}

		// シーケンス切替
		StopAllCoroutines();
		SequenceManager.ChangeSequence( _menuSeqName[idx] );
	}

	/// <summary>
	/// Called when the spring arrives. After Dismiss the items are hidden; otherwise the pull tab
	/// is enabled only when the bar is lowered.
	/// </summary>
	void DoneSpringPosition () {
		// 画面外へ移動完了した際だけ有効
		if ( _dismissed ){
			_nullItems.SetActive(false);
		} else {
			_pullTab.enabled = !_isMenuIn;
		}
	}

	/// <summary>
	/// A tap while the bar is raised lowers it back to the peek position.
	/// </summary>
	void Tap () {
		if ( _isMenuIn ){
			StandBy();
		}
	}
}
