/*
 * Runs the lottery scene as a state machine that Update drives through _currentState. Start
 * chooses one of three paths: a tutorial dialog, a one-time event for the current bar, or straight
 * to the embedded web view. Requests from the page (WebViewGacha, WebViewPurchase, WebViewToken)
 * pass through a confirmation dialog and an optional present-box warning before ExecWebRequest
 * calls the server. On success with cards, Execute fades to black and Update changes to the Reward
 * sequence. The static mode fields are set through SetGlobalMode, SetAreaPlaceMode or SetRingMode
 * before the scene loads, and Start reads them to pick the page, the bar and the background. The
 * top, ring and bar buttons reload the view in place and crossfade the background while the
 * fortune teller tweens across.
 */
using System;
using UnityEngine;

public class SeqLottery
:	MonoBehaviour
{
	/// <summary>
	/// Update acts only on PreEvent, WaitTransition, Idle, WaitLoadHtml, Effect and Tutorial. Every
	/// other state exists to block input, because IsAcceptOnClick needs Idle and
	/// IsAcceptWebViewCallback needs Idle or TutorialLot.
	/// </summary>
	private enum SeqState
	{
		None,

		PreEvent,
		WaitTransition,
		Idle,
		StoneStore,
		GachaCheck,
		Effect,
		Tutorial,		//!< チュートリアルメッセージ表示中
		TutorialLot,	//!< チュートリアルメッセージ消えてガチャ用表示された
		FirstDesc,		//!< 運命の輪説明画面
		SelectBar,		//!< バー選択画面
		WaitLoadHtml,	//!< HTMLの読み込み待ち
		End,

		Max,
	};

	/// <summary>
	/// Decides the dialog title and button labels in CheckWebRequest, whether the card-capacity
	/// check runs, and whether ExecWebRequest sends "gacha" or "token".
	/// </summary>
	private enum WebRequestType
	{
		Gacha,
		Purchase,
		TokenCard,
		TokenItem,
		Other,

		Max,
	};

	private enum ExecMode
	{
		/// <summary>
		/// AreaPlace makes DisplayWebView add area and place query parameters when it builds the
		/// gacha URL.
		/// </summary>
		Global,
		AreaPlace,
	};

	private const string SE_TOUCH = "SE_TOUCH";
	private const string SE_FIX = "SE_FIX";

	// ガチャ維持用Param
	private const int INVALID_AREAID = -1;
	private const int INVALID_PLACEID = -1;

	// Web画面の種類
	private const int WEBVIEW_TOP = 0;
	private const int WEBVIEW_RING = -1;
	private const int WEBVIEW_BAR = 1;

	// BG関連
	private const int BGID_COMMON = 0;
	private const float BGBACK_Z = 3.0f;
	private const float BGFRONT_Z = 2.0f;
	private const float BGCROSSFADE_TIME = 0.5f;

	// メンバ変数
	public GameObject		_panelLottery;
	public PanelLotteryEvent _panelEvent;			// 魔女イベント
	public GameObject		_nullTutorial;
	public GameObject		_shopButton;
	public GameObject		_reloadButton;
	public UIButton		_backBtn;
	public UIButton		_selectBarBtn;
	public UIButton		_ringBtn;
	public UIButton		_gachaTopBtn;

	public Camera			_uiCamera;		//!< ウィンドウのサイズ合わせ
	public Transform		_nullWebTopLeft;
	public Transform		_nullWebBottomRight;
	public UILabel[]		_cardNumTxt;
	public UILabel[]		_arcanaPt;
	public UILabel[]		_soulStone;
	public UILabel[]		_fortuneRing;
	public TweenPosition	_fortuneTeller;
	public FadeObject		_fader;

	public UITexture _townBgTex;
	public UITexture[] _BgTexArr;

	public PanelSelectBar _panelSelectBar;

	private readonly Color _bgColNormal = new Color(0.73f, 0.65f, 0.52f, 1f);
	private readonly Color _bgColDark = new Color(0.25f, 0.2f, 0.14f, 1f);

	// Web画面のURL
	private string _lotteryURL;
	/// <summary>
	/// True after Awake, and set true again after a stone purchase or an item exchange. While it is
	/// true, the next DisplayWebView(true) reloads the page instead of only showing it.
	/// </summary>
	private bool _firstOpenWebView;

	// 状態
	private static int _webViewType;
	private static ExecMode _execMode;
	private static int _areaID;
	private static int _placeID;
	/// <summary>
	/// Set when ChangeBG targets the background already shown. No crossfade end will then call
	/// TweenBgEnd, so Update plays the fortune teller back once the forward tween stops.
	/// </summary>
	private bool _MoveFortuneTellerWithoutBgCrossfade;
	private bool _debugFlic = false;
	private SeqState _currentState = SeqState.None;
	private int _numSoulStone;
	private int _numArcanaPoint;
	private PanelCoinShop _coinShop;
	private PanelTutorialDialog _panelTutorial;
	private GameObject _panelTutorialGacha;
	/// <summary>
	/// True from InitTutorial until the tutorial panel reports its texture ready. Update waits on
	/// it before starting the dialog event.
	/// </summary>
	private bool _waitLoad;

	// 演出の再生
	private TweenColor	_townBgTweener;
	private int			_curBgId;

	// WebView
	private GameObject _webViewObject;

	#region メソッド

	public static void SetGlobalMode()
	{
		SetGlobalModeImpl();
	}

	/// <summary>
	/// Returns to the normal top page with no bar. OnClickTop also calls this to change pages
	/// inside the scene.
	/// </summary>
	private static void SetGlobalModeImpl()
	{
		_webViewType = WEBVIEW_TOP;
		_execMode = ExecMode.Global;
		_placeID = INVALID_PLACEID;
		_areaID = INVALID_AREAID;
	}

	public static void SetAreaPlaceMode(int areaID, int placeID)
	{
		SetAreaPlaceModeImpl(areaID, placeID);
	}

	/// <summary>
	/// Selects a specific bar's gacha page. OnClickBar calls this only after comparing the new IDs
	/// with the old ones.
	/// </summary>
	private static void SetAreaPlaceModeImpl(int areaID, int placeID)
	{
		_webViewType = WEBVIEW_BAR;
		_execMode = ExecMode.AreaPlace;
		_placeID = placeID;
		_areaID = areaID;
	}

	/// <summary>
	/// Selects the fortune ring exchange page. The area and place are cleared, so GetBarID returns
	/// 0 afterwards.
	/// </summary>
	private static void SetRingModeImpl()
	{
		_webViewType = WEBVIEW_RING;
		_execMode = ExecMode.Global;
		_placeID = INVALID_PLACEID;
		_areaID = INVALID_AREAID;
	}

	public static void SetRingMode()
	{
		SetRingModeImpl();
	}

	// 起動
	void Awake()
	{
		// Hides the shop entry when purchasing is turned off in the game settings. The tutorial
		// branch in Start hides it as well.
		if( !DataManager.gameinfo.settings.purchase ) {
			_shopButton.SetActive( false );
		}

		_firstOpenWebView = true;
	}

	// Use this for initialization
	void Start ()
	{
		SoundManager.GetBgmPlayer().Play( "BGM_MENU" );

		_waitLoad = false;

		// The tutorial disables or hides back, reload, shop and page buttons, so the only way
		// forward is the tutorial gacha button.
		if (SequenceManager.IsTutorial()) {
			// チュートリアル
			InitTutorial();
			_shopButton.SetActive(false);
			_reloadButton.SetActive(false);

			_backBtn.isEnabled = false;
			_backBtn.UpdateColor(false, true);

			_gachaTopBtn.gameObject.SetActive(false);
			_ringBtn.gameObject.SetActive(false);
			_selectBarBtn.gameObject.SetActive(false);
		} else {
			_panelTutorial = null;

			// イベント演出するか
			int eventGacha = 1;		// 0なら イベントしない
			// The flag key includes the bar ID, so each bar's event plays once. The stored value
			// is read only when arriving from Map. PlayerPrefs.GetInt returns 0 for a missing key,
			// so the first visit from Map plays the event and stores 1. Arrivals from other
			// sequences keep 1 and skip the event.
			int barID = GetBarID(_areaID, _placeID);
			if (SequenceManager.GetLastSequenceName() == "Map") {
				eventGacha = PlayerPrefs.GetInt("FirstTimeGachaFlg_" + TalrorixPlugin.PlayerPref + barID);
			}

			if (eventGacha == 0) {
				PlayerPrefs.SetInt("FirstTimeGachaFlg_" + TalrorixPlugin.PlayerPref + barID, 1);
				// イベント演出
				InitEvent();
			} else {
				// 直接ガチャWebView表示
				InitLottery (true);
			}
		}

		_coinShop = null;

		// Runs on every path so the background matches the area from the static fields, snapped
		// without a crossfade.
		InitBgTexture();
	}

	// Update is called once per frame
	void Update ()
	{
		switch( _currentState ) {
		case SeqState.PreEvent:	// まだ開き終わってない

			// イベントが終了したらガチャ画面へ
			if( _panelEvent.IsEventEnd() ) {
				InitLottery();
				_fortuneTeller.Play( true );
			}

			break;

		case SeqState.WaitTransition:
			// TransitionState.Max is treated as the transition being over. DisplayWebView(true)
			// then sets the next state.
			if (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max) {
				DisplayWebView( true );
			}

			break;

		case SeqState.Idle:	// 待機中
			// The Android back key is honoured only while idle and not blocked, so it cannot
			// interrupt a load, a dialog or the fade.
			if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()) {
				Back ();
			}
			break;

		case SeqState.WaitLoadHtml:	// HTMLの読み込み待ち
			// The state stays WaitLoadHtml until a view exists and reports _finishLoad. Until then
			// every button and page callback is refused.
			if (_webViewObject == null) {
				break;
			}
			WebViewer viewer = _webViewObject.GetComponent<WebViewer>();
			if (viewer != null && viewer._finishLoad) {
				_currentState = SeqState.Idle;
			}
			break;

		case SeqState.Effect:

			// Execute activates the fader. Once the fade to black completes, the tutorial advances
			// a chapter and the scene moves to Reward, with End stopping a repeat.
			if( _fader.gameObject.activeSelf && _fader.isDone() ) {
				// ガチャ演出開始
				if (SequenceManager.IsTutorial()) {
					TutorialManager.NextChapter();
				}
				SoundManager.GetBgmPlayer().FadeOut (0.5f);
				SequenceManager.ChangeSequence("Reward", TransitionType.None);
				_currentState = SeqState.End;
			}
			break;

		case SeqState.Tutorial:
			// First waits for the panel texture before starting the dialog. Once the dialog ends,
			// the FortuneTellerComment step hands control to the tutorial sequence, and every
			// other step advances a chapter and hides the panel.
			if (_waitLoad) {
				// Panel_Tutorial読み込み済みか
				if (_panelTutorial.IsTextureReady()) {
					_waitLoad = false;
					_panelTutorial.StartEvent(gameObject);
				}
			} else if (_panelTutorial.IsEnd()) {
				if (TutorialManager.GetCurrentTutorialStep() == TutorialManager.TutorialStep.FortuneTellerComment) {
					_currentState = SeqState.Max;
					TutorialManager.NextTutorialSequence(true);
				} else {
					TutorialManager.NextChapter ();
					_panelTutorial.HidePanel(true);
				}
			}
			break;
		}

		// TweenPosition再生開始用
		if( _MoveFortuneTellerWithoutBgCrossfade
			&& !_fortuneTeller.enabled
			&& _fortuneTeller.direction == AnimationOrTween.Direction.Forward) {
			_MoveFortuneTellerWithoutBgCrossfade = false;
			_fortuneTeller.Play (false);
		}

	}

	void OnDestroy()
	{
		// Frees assets left unreferenced by this scene, then forces a managed collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube ( new Vector3(-0.6f, 0.8f, 0f), new Vector3(1.8f, 0.2f, 0.1f) );
	}

	/// <summary>
	/// Returns the gacha field of the selected place, or 0 when no bar is selected or the area or
	/// place lookup returns null. For example, area -1 gives 0 without any lookup.
	/// </summary>
	private int GetBarID(int areaID, int placeID)
	{
		// 通常ガチャならIDは 0 にする
		if (areaID == INVALID_AREAID || placeID == INVALID_PLACEID) {
			return 0;
		}

		daAreaInfo areaInfo = DataManager.map.getAreaInfo(areaID);
		if (areaInfo == null) {
			return 0;
		}

		daPlaceInfo placeInfo = areaInfo.getPlace(placeID);
		if (placeInfo == null) {
			return 0;
		}

		return placeInfo.gacha;
	}

	// 現在のページが指す画面でボタン表示をコントロールする
	private void RefreshUpperMenu( int curWebViewType )
	{
		// All three buttons are enabled first, so WEBVIEW_BAR (1) leaves every one pressable. For
		// TOP (0) or RING (-1), only the button for the page already shown is then disabled.
		_selectBarBtn.isEnabled = true;
		_ringBtn.isEnabled = true;
		_gachaTopBtn.isEnabled = true;

		if (curWebViewType == WEBVIEW_TOP) {		// 今が通常TOPなら 通常TOPは押せない
			_gachaTopBtn.isEnabled = false;
		} else if (curWebViewType == WEBVIEW_RING) {	// 今が運命の輪画面なら 運命の輪は押せない
			_ringBtn.isEnabled = false;
		}
	}

	// WebViewの表示
	private void DisplayWebView( bool enable )
	{
		// Enabling reuses an instance found by FindWebViewInstance, which can survive scene loads
		// through DontDestroyOnLoad, or else creates one. Disabling only hides the view and drops
		// the reference, so the next enable finds the same object again.
		if( enable ) {
			// ViewObjectの検索
			_webViewObject = WebViewer.FindWebViewInstance( gameObject, false );

			if( _webViewObject != null ) {
				// ガチャ画面を表示
				_webViewObject.SendMessage( "SetVisibility", true, SendMessageOptions.DontRequireReceiver );

				if( _firstOpenWebView ) {
					// ReloadWeb calls back into DisplayWebView only when no object exists. Here
					// one exists, so the two cannot loop.
					ReloadWeb();
					// ReloadWeb() がState変更するので return してはいけない
				} else {
					// 最初のオープンでなければ 更新しない
					_currentState = SeqState.Idle;
				}
			} else {	// ViewObjectが無いので作る
				// ウィンドウ座標
				Vector3 left_top = _uiCamera.WorldToScreenPoint( _nullWebTopLeft.position );
				// Screen points have y measured from the bottom, while the Rect below uses y from
				// the top. For example, with screen height 720, top-left y 600 and bottom-right y
				// 100, the Rect gets y 120 and height 500.
				Vector3 right_bottom = _uiCamera.WorldToScreenPoint( _nullWebBottomRight.position );

				// In the ring branch with the description unread, the URL stays empty. The
				// FirstDesc callback later loads /web/token into this instance.
				_lotteryURL = "";

				if (SequenceManager.IsTutorial()) {
					// チュートリアル専用URL
					_lotteryURL = DataManager.accessor.provider.ServerHost + "/web/gacha/tutorial";
				} else {
					// どちらのURLを表示するか
					if (_webViewType == WEBVIEW_RING) {
						if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_FORTUNE_RING)) {
							// スモールウィンドウ 運命の輪交換
							OpenDescRingExchange();
						} else {
							// フルウィンドウ 運命の輪交換
							_lotteryURL = DataManager.accessor.provider.ServerHost + "/web/token";
						}
					} else {	// 魔女ガチャ
						_lotteryURL = DataManager.accessor.provider.ServerHost + "/web/gacha";

						// エリアIDと場所IDを指定するならパラメータ付与
						if (_execMode == ExecMode.AreaPlace) {
							// For example, area 3 and place 5 give ServerHost +
							// "/web/gacha?area=3&place=5".
							_lotteryURL += "?area="
								+ _areaID
								+ "&place="
								+ _placeID
								;
						}
					}
				}

				// 生成
				float screenH = Screen.height;
				_webViewObject = WebViewer.CreateWebViewInstance(
					new Rect( left_top.x, screenH - left_top.y,
					right_bottom.x - left_top.x, left_top.y - right_bottom.y ),
					_lotteryURL,
					gameObject
				);
				// The view outlives scene changes. Back destroys it explicitly before returning to
				// Map.
				GameObject.DontDestroyOnLoad(_webViewObject);

				// Webviewが読み込み終わるまで待つ -> ガチャでロードの待ちで動作停止しないように
				_currentState = SeqState.WaitLoadHtml;
			}

			// After the first enable, later calls only show the view unless a caller sets the flag
			// true again.
			_firstOpenWebView = false;
		} else {
			if( _webViewObject != null ) {
				_webViewObject.SendMessage( "SetVisibility", false, SendMessageOptions.DontRequireReceiver );
				_webViewObject = null;
			}
		}
	}

	private void DestroyWebView()
	{
		// Used only on leaving for Map. Hiding elsewhere keeps the instance alive for reuse.
		GameObject.Destroy(_webViewObject);
		_webViewObject = null;
	}

	// ガチャ画面表示
	void InitLottery()
	{
		InitLottery( false );
	}

	// ガチャ画面表示
	void InitLottery( bool waitTransition )
	{
		// Ignored while the coin shop is open. OnShopClose sets Idle before calling this so the
		// guard passes.
		if( _currentState == SeqState.StoneStore ) {
			return;
		}

		// 魔女ガチャ画面表示
		_panelLottery.SetActive( true );

		_panelEvent.gameObject.SetActive( false );

		if (!SequenceManager.IsTutorial()) {
			// バー選択画面の初期化
			int worldID = 1;
			// Without a selected area the bar panel opens on world 1. Otherwise it opens on the
			// area's world.
			if( _areaID != INVALID_AREAID ) {
				daAreaInfo areaInfo = DataManager.map.getAreaInfo( _areaID );
				worldID = areaInfo.worldId;
			}
			_panelSelectBar.Init( gameObject, worldID, _areaID, _placeID );
			_panelSelectBar.Close();

			RefreshUpperMenu( _webViewType );

			// ムービーのスタート待ちだったら、遅延して開始
			if( waitTransition ) {
				DisplayWebView( false );
				_currentState = SeqState.WaitTransition;
			} else {
				DisplayWebView( true );
			}
		} else {
			// The tutorial gacha button is created once under the lottery panel and wired to
			// OnClickTutorialGacha by message. Later calls only reactivate it.
			if (_panelTutorialGacha == null) {
				_panelTutorialGacha = NGUITools.AddChild( _panelLottery, Resources.Load("2D/Prefab/Lottery/Null_tut_gacha") as GameObject );
				UIButtonMessage buttonMessage = _panelTutorialGacha.GetComponentInChildren<UIButtonMessage>();
				buttonMessage.target = gameObject;
				buttonMessage.functionName = "OnClickTutorialGacha";
			} else {
				_panelTutorialGacha.SetActive(true);
			}
			_panelTutorial.EnableTouchBlock(false);
			_currentState = SeqState.TutorialLot;
		}

		// 情報
		UpdateInfo();
	}

	// エレニウム交換表示
	private void InitStoneStore()
	{
		// 魔女ガチャ画面表示
		_panelLottery.SetActive( true );

		_panelEvent.gameObject.SetActive( false );

		// 魔女ガチャWebView非表示
		DisplayWebView( false );

		// エレニウムショップ
		if( _coinShop == null ) {
			// The coin shop is created once and reused. Its close callback is set again on every
			// opening.
			GameObject obj = NGUITools.AddChild( _panelLottery, Resources.Load("2D/Prefab/Shop/Null_CoinShop") as GameObject );
			obj.name = "Null_CoinShop";
			_coinShop = obj.GetComponent<PanelCoinShop>();
		}
		_coinShop.setCloseCallback( gameObject, "OnShopClose" );
		_coinShop.BringIn();

		// StoneStore blocks InitLottery and every button and web callback until OnShopClose runs.
		_currentState = SeqState.StoneStore;
	}

	// イベント表示
	private void InitEvent()
	{
		// 魔女ガチャ画面非表示
		_panelLottery.SetActive( false );

		// エレニウムイベント表示
		_panelEvent.gameObject.SetActive( true );

		// バー選択画面は非表示にする
		_panelSelectBar.Close();

		// 魔女位置移動の演出は表示前にセットしておく
		Vector3 localPos = _fortuneTeller.transform.localPosition;
		// Stores the current position as the tween target and places the teller at x=0. For
		// example, local x 400 gives from x=0 and to x=400, and Update later plays it forward when
		// the event ends.
		Vector3 fromPos = localPos;
		fromPos.x = 0f;
		_fortuneTeller.from = fromPos;
		_fortuneTeller.to = localPos;
		_fortuneTeller.transform.localPosition = fromPos;

		int barID = GetBarID( _areaID, _placeID );
		_panelEvent.StartEvent( barID );

		_currentState = SeqState.PreEvent;
	}
	
	// チュートリアル表示
	private void InitTutorial()
	{
		// The chapter number selects which part of the drama text the dialog shows.
		int chapterNo = TutorialManager.GetCurrentChapterNo();

		// チュートリアル表示
		GameObject obj = NGUITools.AddChild( _nullTutorial, Resources.Load("2D/Prefab/Tutorial/Panel_Tutorial") as GameObject );
		_panelTutorial = obj.GetComponent<PanelTutorialDialog>();
		_panelTutorial.EnableTouchBlock (true);

		// 魔女ガチャ画面非表示
		_panelLottery.SetActive(false);
		_panelEvent.gameObject.SetActive(false);
		_fortuneTeller.gameObject.SetActive(false);

		// バー選択画面は非表示にする
		_panelSelectBar.Close();
		
		TextAsset startText = Resources.Load("Data/Drama/main0-Cv01") as TextAsset;
		_panelTutorial.LoadDramaData(startText.text, chapterNo.ToString ());

		// Update starts the dialog only after IsTextureReady, then watches IsEnd.
		_waitLoad = true;

		_currentState = SeqState.Tutorial;
	}

	private void UpdateInfo()
	{
		// カード所持数
		foreach( UILabel label in _cardNumTxt ) {
			// The caption is filled with the owned card count and the card limit.
			label.text = string.Format( Localization.instance.Get("ID_MSG_CARD_NUM"), DataManager.user.player.card.Length, DataManager.user.player.cardMax );
		}

		// アルカナポイント
		_numArcanaPoint = DataManager.user.player.gachaPt;
		foreach( UILabel label in _arcanaPt ) {
			// The "#,0" format groups thousands, so 12345 shows as "12,345" followed by the
			// localized count suffix.
			label.text = _numArcanaPoint.ToString( "#,0" ) + Localization.instance.Get( "ID_UI_COUNT" );
		}

		// Stone
		_numSoulStone = DataManager.user.player.soulStone;
		foreach( UILabel label in _soulStone ) {
			label.text = _numSoulStone.ToString( "#,0" ) + Localization.instance.Get( "ID_UI_COUNT" );
		}

		// 運命の輪
		int numRing = DataManager.user.player.item[ 13 ];
		foreach( UILabel label in _fortuneRing ) {
			label.text = numRing.ToString( "#,0" ) + Localization.instance.Get( "ID_UI_COUNT" );
		}
	}

	private void InitBgTexture()
	{
		_townBgTweener = _townBgTex.gameObject.GetComponent<TweenColor>();

		// Sets _curBgId before ChangeBgImpl, which decides visibility from that field.
		_curBgId = GetBgIdFromArea(_areaID);
		ChangeBgImpl(_curBgId);
	}

	// チュートリアルメッセージキーワードに対するポインター
	private void SetPointerIcon(string keyword)
	{
		// Hides the dialog, sets the pointer at a fixed offset, then InitLottery takes the
		// tutorial branch and moves to TutorialLot.
		_panelTutorial.HidePanel();

		Vector2 pointPos = new Vector2(-277, -18f);
		_panelTutorial.SetPointer (pointPos, false, false, false);

		InitLottery ();
	}

	// チュートリアル専用のガチャボタンを押したら呼ばれる
	private void OnClickTutorialGacha()
	{
		// Builds the same parameter string a page would send. The text is escaped here so
		// WebViewGacha's UnescapeDataString returns the original message, while "tutorial=1"
		// passes on to the request.
		string text = Uri.EscapeUriString(Localization.instance.Get( "ID_MSG_TUTO_GACHA" ));
		WebViewGacha("tutorial=1" + "&" + "text=" + text);
	}

	#region UIボタンコールバック

	// 戻る
	private void Back()
	{
		// End stops Update from handling the back key again before the sequence change takes
		// effect.
		_currentState = SeqState.End;
		DestroyWebView();
		const string preSceneName = "Map";
		SequenceManager.ChangeSequence(preSceneName);
	}

	// リロード
	private void OnClickReload()
	{
		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );

		ReloadWeb();
	}

	// ウィンドウリロード
	private void ReloadWeb()
	{
		// Sets WaitLoadHtml up front. If a load is still running, the method returns in that
		// state, and Update goes to Idle when the current load finishes. Otherwise it sends Reload
		// and clears _finishLoad so Update waits for the new page.
		if( _webViewObject != null ) {
			_currentState = SeqState.WaitLoadHtml;

			WebViewer viewer = _webViewObject.GetComponent<WebViewer>();
			if (viewer != null) {
				// 読み込み中なら gachaのロードに戻らないように ここでblock.
				if (!viewer._finishLoad){
					return ;
				}
				_webViewObject.SendMessage( "Reload", SendMessageOptions.DontRequireReceiver );
				_currentState = SeqState.WaitLoadHtml;
				viewer._finishLoad = false;
			}
		} else {
			// ViewObjectがなければ作って表示
			DisplayWebView( true );
		}
	}

	// ショップ
	private void Shop()
	{
		// The shop opens only when idle, which keeps it from stacking on dialogs, loads or the bar
		// panel.
		if (_currentState != SeqState.Idle) {
			return;
		}
		
		InitStoneStore();

		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );
	}
	
	// ショップを閉じた際の処理
	private void OnShopClose()
	{
		// Must run before InitLottery, whose StoneStore guard would otherwise return early.
		_currentState = SeqState.Idle;

		int lastNumStone = _numSoulStone;

		// ガチャ画面表示
		InitLottery();

		// InitLottery refreshed _numSoulStone through UpdateInfo. For example, going from 10 to 15
		// stones forces a page reload so the page shows the new balance.
		if (lastNumStone != _numSoulStone) {
			// Stoneの数が変更されているのでページを再ロードしてもらう
			_firstOpenWebView = true;
			ReloadWeb ();
		}
	}

	#endregion	// UIボタンコールバック

	#region ウィンドウ切り替え

	// WEBビューアクセス
	private void ProcViewerLoadURL( string relURL )
	{
		// Does nothing when no view is held. Otherwise it points the view at ServerHost plus the
		// relative path and waits for that page to load.
		if( _webViewObject != null ) {
			WebViewObject webView = _webViewObject.GetComponent<WebViewObject>();
			_lotteryURL = DataManager.accessor.provider.ServerHost + relURL;
			webView.LoadURL(_lotteryURL);
			
			_currentState = SeqState.WaitLoadHtml;
			WebViewer viewer = _webViewObject.GetComponent<WebViewer>();
			if (viewer != null) {
				viewer._finishLoad = false;
			}
		}
	}

	// 可視・不可視の設定
	private void ProcViewerSetVisibility( bool b )
	{
		if( _webViewObject != null ) {
			_webViewObject.SendMessage( "SetVisibility", b, SendMessageOptions.DontRequireReceiver );
		}
	}

	// ウィンドウ切り替えが意味あるタイミングか
	bool IsAcceptOnClick()
	{
		// Page-switch buttons are accepted only when idle with a held view. This rules out
		// switching during loads, dialogs, the bar panel or the fade.
		if( _currentState == SeqState.Idle && _webViewObject != null ) {
			return true;
		}

		return false;
	}

	#endregion	// ウィンドウ切り替え

	#region バー選択画面

	// バー選択ボタン
	private void OnClickSelectBar()
	{
		if( !IsAcceptOnClick() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );

		// The touch sound still plays, but the panel opens only after PanelSelectBar.Init has
		// finished.
		if( !_panelSelectBar._IsInitEnd ) {
			return;
		}

		_currentState = SeqState.SelectBar;

		_panelSelectBar.Open();
		// The web view is hidden while the bar panel is shown in its place. OnClickBack or
		// OnClickBar shows it again.
		ProcViewerSetVisibility( false );
	}

	// 運命の輪ボタン
	private void OnClickRing()
	{
		if( !IsAcceptOnClick() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_FIX );

		// 変数変更
		SetRingModeImpl();

		// 選択バーカーソル消し
		_panelSelectBar.DisableBarCursor();

		// ジャンプ先選択
		RefreshUpperMenu( WEBVIEW_RING );

		// 背景変更
		ChangeBGToTop();
		
		// Until the ring description has been read, the small description window opens first. Its
		// callback loads the full token page.
		if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_FORTUNE_RING)) {
			// スモールウィンドウ 運命の輪交換
			OpenDescRingExchange();
		} else {
			// フルウィンドウ 運命の輪交換
			ProcViewerLoadURL( "/web/token" );
		}
	}

	// 通常TOPボタン
	private void OnClickTop()
	{
		if( !IsAcceptOnClick() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_FIX );

		// 変数変更
		SetGlobalModeImpl();

		// 選択バーカーソル消し
		_panelSelectBar.DisableBarCursor();

		// ジャンプ先選択
		RefreshUpperMenu( WEBVIEW_TOP );

		// 背景変更
		ChangeBGToTop();

		// ページ遷移
		ProcViewerLoadURL( "/web/gacha" );
	}

	// 戻る
	private void OnClickBack()
	{
		// Leaves the page unchanged and returns to Idle.
		_panelSelectBar.Close();
		ProcViewerSetVisibility( true );

		_currentState = SeqState.Idle;
	}

	// バー選択
	private void OnClickBar( BarIconItem info )
	{
		SoundManager.GetSePlayer().PlaySE( SE_FIX );

		int areaID = info.GetAreaID();
		int placeID = info.GetPlaceID();
		int gachaBarID = info.GetGachaID();

		// The comparison reads the old static IDs, so it must come before SetAreaPlaceModeImpl.
		// Choosing the bar already shown only returns to Idle, with no reload or background
		// change.
		if( areaID != _areaID || placeID != _placeID ) {
			// ページ更新（変更前の場合だけ
			ProcViewerLoadURL( "/web/gacha?area=" + areaID + "&place=" + placeID );

			// エリア・場所変数
			SetAreaPlaceModeImpl( areaID, placeID );

			// ジャンプ先選択
			RefreshUpperMenu( WEBVIEW_BAR );

			// 背景変更
			ChangeBGByArea( areaID );

		} else {	// 現在と同じページを指定したときは、ページは何もしない
			_currentState = SeqState.Idle;
		}

		_panelSelectBar.Close();
		ProcViewerSetVisibility( true );
	}

	#endregion	// バー選択画面

	// WebViewからの要求の確認ダイアログ
	private void CheckWebRequest(
		string param, string text, WebRequestType type )
	{
		// Only one request runs at a time. Any call outside Idle or TutorialLot, such as during
		// GachaCheck, is dropped.
		if( _currentState != SeqState.Idle && _currentState != SeqState.TutorialLot ) {
			return;
		}

		// ガチャ受諾画面中はウィンドウを消しておく
		DisplayWebView( false );

		if( SequenceManager.IsTutorial() && _panelTutorial != null ) {
			_panelTutorial.HidePanel();
		}

		_currentState = SeqState.GachaCheck;

		GameObject obj = NGUITools.AddChild(
				_panelLottery,
				Resources.Load("2D/Prefab/Common/Panel_Common")
					as GameObject
			);

		PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.CommonBase;
		string titleStr = "确认抽卡";

		// ガチャ以外のときはタイトルなし
		if (type != WebRequestType.Gacha) {
			titleType = PanelCommonDialog.TitleType.None;
			titleStr = string.Empty;
		}
			
		PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();

		// The page sends line breaks as a literal backslash-n, which is turned into real newlines
		// for the dialog.
		string dispMsg = text.Replace( "\\n", "\n" );

		dialog.SetCommonDialog(
			(bool result) => {
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				// A destroyed MonoBehaviour compares equal to null in Unity, so a callback that
				// arrives after the scene is gone does nothing.
				if( this == null ) return;

				dialog.Dismiss(true);
				if( result ) {	// YES
					SoundManager.GetSePlayer().PlaySE( SE_FIX );

					if (type == WebRequestType.Purchase) {
						// エレニウムをタップして店を開いたとき
						InitStoneStore ();
					} else {
						// ガチャまたは 魂の売却
						bool isNormalGacha = false;
						bool isTokenGacha = false;

						if (type == WebRequestType.Gacha) {
							isNormalGacha = true;
						} else if (type == WebRequestType.TokenCard) {
							isTokenGacha = true;
						}

						if (isNormalGacha || isTokenGacha) {
							// 当たったカードがプレゼントへ押し出される可能性があるかチェック →　OKならガチャ実行
							int cardCntNow = DataManager.user.player.card.Length;
							int cardCntMax = DataManager.user.player.cardMax;

							// For example, with 100 of 100 cards held and a present count above
							// SeqMap.presentBoxWarningNum, the warning dialog runs first. Token
							// item exchanges skip this check.
							if ((cardCntNow >= cardCntMax)
								&& (DataManager.user.player.presentCnt > SeqMap.presentBoxWarningNum))
							{
								// 整理推奨のウィンドウ
								checkPresentBoxRecommend(param, isNormalGacha);
							} else {
								ExecWebRequest( param, isNormalGacha );
							}
						} else { // アイテム交換
							ExecWebRequest( param, isNormalGacha );
						}
					}
				} else {	// NO
					SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

					// ガチャ画面表示
					InitLottery();
				}
			}
			, titleType
			, titleStr
			, dispMsg
			, true
			, !SequenceManager.IsTutorial()
		);

		// YES,NO
		if (type == WebRequestType.Gacha) {
			dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_CONFIRM"));
			if (!SequenceManager.IsTutorial()) {
				dialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_CANCEL2"));
			}
		} else {
			dialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
			dialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
		}
	}

	private void ExecWebRequest( string param, bool isGacha )
	{
		// ガチャ結果受け取り前にクリア
		DisplayWebView( false );

		// Cleared before the call so GetCardListNum afterwards counts only what this request
		// granted.
		SeqReward.ClearNewCardList();

		if( SequenceManager.IsTutorial() && _panelTutorial != null ) {
			_panelTutorial.HidePanel();
		}

		_currentState = SeqState.GachaCheck;

		SequenceManager.ShowProgressIcon( true );

		// 実行
		DataManager.accessor.execGacha(
			(DP_RESULT result) => {
				SequenceManager.ShowProgressIcon( false );

				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;

				if( result == DP_RESULT.SUCCESS )
				{
					// Cards mean a draw or card exchange happened, so the fade starts. Zero cards
					// on a token item exchange shows a notice, then reloads the page and refreshes
					// the counts.
					if( SeqReward.GetCardListNum() > 0 ) {
						Execute( isGacha );
					} else {
						// アイテム交換だったら走るので、
						// アイテム交換のコールバックを設定しておく
						// ガチャでは走らない
						if( !isGacha ) {
							GameObject obj = NGUITools.AddChild(
								_panelLottery,
								Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject
							);
							PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
							dialog.SetCommonDialog(
								(bool ret) => {
									DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
									if( this == null ) return;

									dialog.Dismiss(true);

									_firstOpenWebView = true;
									DisplayWebView( true );
									UpdateInfo();
								}
								, PanelCommonDialog.TitleType.None
								, ""
								, Localization.instance.Get( "ID_UI_EXCHANGE_TO_ITEM" )
								, true
								, false
							);
						} else {
							DebugUtils.LogError("가챠を引いたのに카드がなにも得られてません。");
						}
					}
				} else {
					if (SequenceManager.IsTutorial()) {
						// During the tutorial a failed request is escalated as an exception
						// instead of shown in the error window.
						throw new Exception("ReturnToTitle");
					}

					// The message appends the numeric result code. The OK callback returns to the
					// lottery view.
					string msg = Localization.instance.Get( "ID_MSG_ERROR_UPDATE_SCENE" )
						+ StrFormat.Replace( Localization.instance.Get( "ID_MSG_NETWORK_ERROR_DESC3" ),
											 new string[]{ ((int)result).ToString() }
						);

					SequenceManager.SetErrorWindow(
						( bool res ) => {
							DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
							if( this == null ) return;
							// ガチャ画面に戻る
							InitLottery();
						}
						, msg
						, Localization.instance.Get( "ID_UI_OK" )
						, null
					);
				}
			}
			, param
			, isGacha ? "gacha" : "token"
		);
	}

	private void Execute( bool isGacha )
	{
		_fader.gameObject.SetActive( true );

		// Fades from transparent black to black over 0.3 seconds. Update reads isDone in the
		// Effect state.
		_fader.FadeStart( 0.3f, new Color( 0.0f, 0.0f, 0.0f, 0.0f ), Color.black, false );
		
		_currentState = SeqState.Effect;

		// Tells the Reward scene whether this was a normal draw (true) or a token card exchange
		// (false).
		SeqReward._isLottery = isGacha;
	}

	#region WebView -> Unity コールバック用関数

	// Webviewからの呼び出し
	// NOTE: Webviewのコールバック受け付けるタイミングか
	private bool IsAcceptWebViewCallback()
	{
		if( _currentState == SeqState.Idle || _currentState == SeqState.TutorialLot ) {
			return true;
		}

		return false;
	}

	// ガチャ
	private void WebViewGacha( string param )
	{
		if( !IsAcceptWebViewCallback() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );

		// Splits the query on '&' and '='. The "text" pair becomes the dialog message and the rest
		// is rejoined unchanged. For example, "id=3&text=Hi%20x" gives param "id=3" and message
		// "Hi x". Pieces that do not split into exactly two parts are kept as they stand.
		string[] concatParams = param.Split( '&' );
		System.Collections.Generic.List<string> saveParams
			= new System.Collections.Generic.List<string>();

		string dispMsg = string.Empty;

		foreach( string _param in concatParams ) {
			string[] param_ = _param.Split( '=' );
			if( param_.Length == 2 && param_[ 0 ] == "text" ) {
				dispMsg = Uri.UnescapeDataString( param_[ 1 ] );

			} else {
				saveParams.Add( _param );
			}
		}

		CheckWebRequest( string.Join( "&", saveParams.ToArray() ), dispMsg, WebRequestType.Gacha );
	}

	// エレニウム購入
	private void WebViewPurchase( string param )
	{
		if( !IsAcceptWebViewCallback() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );

		string[] concatParams = param.Split( '&' );
		System.Collections.Generic.List<string> saveParams
			= new System.Collections.Generic.List<string>();

		string dispMsg = string.Empty;

		foreach( string _param in concatParams ) {
			string[] param_ = _param.Split( '=' );
			if( param_.Length == 2 && param_[ 0 ] == "text" ) {
				dispMsg = Uri.UnescapeDataString( param_[ 1 ] );

			} else {
				saveParams.Add( _param );
			}
		}

		// Passes Purchase, so a YES in the dialog opens the coin shop instead of sending a
		// request.
		CheckWebRequest( string.Join( "&", saveParams.ToArray() ), dispMsg, WebRequestType.Purchase );
	}

	// 運命の輪 交換
	private void WebViewToken( string param )
	{
		if( !IsAcceptWebViewCallback() ) return;

		SoundManager.GetSePlayer().PlaySE( SE_TOUCH );

		string[] concatParams = param.Split( '&' );
		System.Collections.Generic.List<string> saveParams
			= new System.Collections.Generic.List<string>();

		string dispMsg = string.Empty;
		string itemType = string.Empty;
		// カード交換 or アイテム交換
		// 運命の輪→エレニウム,運命の輪→カード交換（セージ出るやつ）= カード交換
		WebRequestType reward = WebRequestType.TokenCard;

		foreach( string _param in concatParams ) {
			string[] param_ = _param.Split( '=' );
			if( param_.Length == 2 && param_[ 0 ] == "text" ) {
				dispMsg = Uri.UnescapeDataString( param_[ 1 ] );

			} else if( param_.Length == 2 && param_[ 0 ] == "type" ) {
				itemType = Uri.UnescapeDataString( param_[ 1 ] );

				// The five listed types grant cards. Any other value counts as an item exchange.
				// The type pair itself stays in the request parameters.
				if( itemType == "card"
				      || itemType == "chara_rf"
				      || itemType == "weapon_rf"
				      || itemType == "weapon_ev"
				      || itemType == "chara_lb" )
				{
					reward = WebRequestType.TokenCard;
				} else {
					reward = WebRequestType.TokenItem;
				}

				saveParams.Add( _param );

			    } else {
				saveParams.Add( _param );
			}
		}

		CheckWebRequest( string.Join( "&", saveParams.ToArray() ), dispMsg, reward );
	}

	#endregion	// WebView -> Unity コールバック用関数

	// 運命の輪のスモールWebView画面を開く
	private void OpenDescRingExchange()
	{
		// メインウィンドウを非表示
		DisplayWebView( false );

		// FirstDesc blocks buttons and web callbacks until the description window's callback runs.
		_currentState = SeqState.FirstDesc;

		// スモールウィンドウを表示
		FirstDesc.ShowFirstDesc(
			() => {
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;

				// フルウィンドウ 運命の輪交換
				DisplayWebView (true);
				ProcViewerLoadURL( "/web/token" );
			}
			, eFirstDescID.FORTUNE_RING
			, _panelLottery
			, false
		);
	}

	private int GetBgIdFromArea(int areaId)
	{
		// Returns BGID_COMMON when getAreaInfo returns null. Otherwise the world ID is capped at
		// 2, so world 5 maps to background 2 and world 1 to 1.
		daAreaInfo areaData = DataManager.map.getAreaInfo(areaId);
		if (areaData == null) {
			return BGID_COMMON;
		}

		int bgId = areaData.worldId;
		if (bgId >= 2) {
			bgId = 2;
		}

		return bgId;
	}

	private void ChangeBGByArea(int areaId)
	{
		int id = GetBgIdFromArea(areaId);
		ChangeBG(id);
	}

	// 通常画面に
	private void ChangeBGToTop()
	{
		ChangeBG (BGID_COMMON);
	}

	private void ChangeBG(int bgId)
	{
		// The background is already shown, so only the teller moves. The flag makes Update send it
		// back after the forward tween.
		if (_curBgId == bgId) {
			_MoveFortuneTellerWithoutBgCrossfade = true;
			MoveFortuneTeller();
			return ;
		}

		UITexture nextBgTex = _BgTexArr[bgId];

		// 透明な状態でアクティブにする
		nextBgTex.cachedGameObject.SetActive(true);
		nextBgTex.alpha = 0f;
		TweenColor tweener = nextBgTex.GetComponent<TweenColor>();
		Color from = _bgColNormal;
		Color to = _bgColNormal;
		from.a = 0f;
		to.a = 1f;

		tweener.from = from;
		tweener.to = to;
		tweener.duration = BGCROSSFADE_TIME;
		// Reset is applied only when the tween last ran forward, so every Play(true) starts the
		// fade from alpha 0.
		if(tweener.direction == AnimationOrTween.Direction.Forward) {
			tweener.Reset();
		}
		tweener.Play(true);

		// 魔女の移動開始
		MoveFortuneTeller();

		// ChangeBgImpl reads this when TweenBgEnd runs, so it must already hold the new ID.
		_curBgId = bgId;
	}

	private void MoveFortuneTeller()
	{
		Vector3 fromPos = _fortuneTeller.transform.localPosition;
		// The teller moves from x=320 to x=850 at its current y and z. The same Reset rule as the
		// background tween applies.
		fromPos.x = 320;
		_fortuneTeller.from = fromPos;
		fromPos.x = 850;
		_fortuneTeller.to = fromPos;

		if (_fortuneTeller.direction == AnimationOrTween.Direction.Forward) {
			_fortuneTeller.Reset();
		}
		_fortuneTeller.Play(true);
	}

	// 背景TweenColorの終了時に呼ばれる関数
	private void TweenBgEnd()
	{
		// ちゃんと画像とZ座標を入れ替える
		ChangeBgImpl(_curBgId);

		// 魔女を戻す
		_fortuneTeller.Play(false);
	}

	/// <summary>
	/// Visibility is decided by _curBgId. The current texture is shown at alpha 1 and z 3, and
	/// every other one is hidden at alpha 0 and z 2.
	/// </summary>
	private void ChangeBgImpl(int bgId)
	{
		// BgTexArrの全テクスチャで実行
		for (int id = 0; id < _BgTexArr.Length; id++) {
			float alpha = 0f;
			bool active = false;
			float z = 0f;
			if (id == _curBgId) {
				// 表になるもの
				alpha = 1f;
				active = true;
				z = BGBACK_Z;
			} else {
				// 裏になるもの
				alpha = 0f;
				active = false;
				z = BGFRONT_Z;
			}
			UITexture bgTex = _BgTexArr[id];
			bgTex.alpha = alpha;
			bgTex.cachedGameObject.SetActive(active);
			Transform tra = bgTex.cachedTransform;
			Vector3 ve = tra.localPosition;
			ve.z = z;
			tra.localPosition = ve;
		}
	}

	// プレゼントボックスを整理しましょうというダイアログ
	private void checkPresentBoxRecommend( string param, bool isGacha )
	{
		GameObject obj = NGUITools.AddChild(
			_panelLottery,
			Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject
		);
		PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();

		// The dialog text is built inline with a red first line, instead of coming through
		// Localization.
		string message = "";
		message += NGUIFontColorTag.red + "礼盒已满！[-]\n";
		message += "\n";
		message += "获得卡片的话\n";
		message += "有可能会失去旧的道具。\n";
		message += "\n";
		message += "确定不整理礼盒\n";
		message += "就获得卡片吗？";

		dialog.SetCommonDialog(
			(bool sel) => {
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;

				dialog.Dismiss(true);
				dialog = null;
				// YES
				if (sel) {	// OKなら超えちゃうけどガチャ実行
					SoundManager.GetSePlayer().PlaySE( SE_FIX );

					// YES sends the request anyway, even though the warning says older items may
					// be lost.
					ExecWebRequest( param, isGacha );
				} else {	// NOなら ガチャ画面を戻す
					// NO returns to the lottery view without sending anything.
					SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

					// ガチャ画面表示
					InitLottery();
				}
			}
			, PanelCommonDialog.TitleType.None
			, ""
			, message
			, true
			, true
		);

		// YES,NO
		dialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_YES" ) );
		dialog.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_NO" ) );
	}

	#endregion	// メソッド
}
