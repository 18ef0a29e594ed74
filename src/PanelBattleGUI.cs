/*
 * Runs the in-battle HUD: the wave banner, boss warning, treasure icons, fast and auto toggles,
 * pause and give-up dialogs, a flick-opened character-select overlay, result panels and a timed
 * helper panel during boss waves. Update polls the Android back key, steps a Wait/Helping state
 * machine for the helper panel, and advances the select overlay's slide. The pause dialog and the
 * select overlay open only from Standby; they set PauseMenu and pause the battle through
 * PauseGame, and their continue or select callbacks return to Standby and unpause. Result panels
 * and the give-up path call DisableGUI, which turns off the controls and resets speed to 1. Start
 * caches the managers that every handler uses, so it must run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelBattleGUI : MonoBehaviour {

	public Camera _guiCam;

	public GameObject _battleGuiRoot;
	public GameObject _nullTreasure;
	public Transform[] _treasurePos;

	public UILabel _txtWaveInfo;
	public GameObject _nullBossWarning;

	public Collider _pauseButton;
	public Collider _autoButton;
	public Collider _fastButton;
	public UIButton _rangeButton;
	public UIButton _skillButton;

	public UISprite _fastSpriteBase;
	public UISprite _fastSpriteLabel;
	public UISprite _autoSpriteBase;
	public UISprite _autoSpriteLabel;

	public GameObject _parentResult;
	public GameObject _panelResultWin;
	public GameObject _panelResultLose;
	public GameObject _panelResultCasino;

	public GameObject _nullAnchor;

	public GameObject _ModelTextureNode;

	enum eMode{
		Standby,
		PauseMenu,
		SideMenu,
	}
	/// <summary>
	/// Input flags read by PauseGame(true) and written back by PauseGame(false), so unpausing
	/// restores the touch and SP-button state that held before the pause.
	/// </summary>
	private bool _preTouchFlag;
	private bool _preSPButtonFlag;
	/// <summary>
	/// Most recently spawned treasure icon. IsEndTreasureEffect checks only this one, so earlier
	/// icons that are still moving don't delay it.
	/// </summary>
	TreasureIcon _lastTreasureIcon;

	private int _CommandCount;
	/// <summary>
	/// Standby lets the pause dialog or select overlay open; PauseMenu blocks a second one until a
	/// callback sets Standby again.
	/// </summary>
	private eMode _mode;

	/// <summary>
	/// Last wave number shown. It starts at 0, so SetWaveNum ignores repeats and wave 0.
	/// </summary>
	private int		_nNowWave;

	private PanelCommonDialog _pauseDialog;
	private PanelCommonDialog _giveUpDialog;

	private PanelPilicaHelp		_pilicaHelp;

	enum PilicaHelpState{
		Wait,
		Helping,
		Max
	};
	/// <summary>
	/// Max means idle: Update's switch does nothing until SetPilicaHelp moves the state to Wait.
	/// </summary>
	private PilicaHelpState		_pilicaState;
	private float				_pilicaCounter;	//!< 次のヘルプが来るまでのカウンタ
	private float				_pilicaMsgCounter;	//!< ヘルプテキストを出すまでのカウンタ

	/// <summary>
	/// These are seconds, counted down by Time.deltaTime. The shorter wait applies when a super
	/// soul is in use or usingSoul is 3.
	/// </summary>
	private readonly float		_pilicaWaitTime = 22.0f;	//!< 通常ヘルプ待ち時間
	private readonly float		_superPilicaWaitTime = 13.0f;	//!< スーパーソウル時のヘルプ待ち時間

	private GameObject _pauseSelectPlayerCharaPanel;	//!< @brief ポーズ画面から出す味方選択パネル

	/// <summary>
	/// Slide duration in milliseconds. It is measured against wall-clock UtcNow rather than game
	/// time, so the overlay still moves while the battle is paused.
	/// </summary>
	private long _fPauseSelect_AnimAllTime = 200L;				//!< @brief アニメーション時間
	private Vector3 _pauseSelectBG_GlobalPos;					//!< @brief UI挿入を考慮した背景の位置だとか
	private Transform _pauseSelectBG_trans;						//!< @brief パネル全体に対する対する背景のtransだとか
	/// <summary>
	/// True while update_CharaSelect is interpolating the panel from _pauseSelect_StartPos to
	/// _pauseSelect_EndPos.
	/// </summary>
	private bool _bPauseSelect_AnimStart;
	private System.DateTime _fPauseSelect_AnimStartTime;
	private Vector3 _pauseSelect_StartPos;
	private Vector3 _pauseSelect_EndPos;

	private daBattleRule	_battleRule;
	private BattleManager	_battleManager;
	private EnemyManager	_enemyManager;
	private InterfaceManager _interfaceManager;
	private SePlayer		_sePlayer;

	public void Awake()
	{
		// The helper state starts at Max so Update skips it before any SetPilicaHelp call. The
		// boss warning starts hidden until AnimateBossWarning shows it.
		_txtWaveInfo.text = string.Empty;
		_mode = eMode.Standby;
		_pilicaHelp = null;
		_pilicaCounter = 0.0f;
		_pilicaMsgCounter = 0.0f;
		_pilicaState = PilicaHelpState.Max;

		_nullBossWarning.SetActive( false );
	}

	public void Start()
	{
		//	チュートリアルの時はオートは禁止
		if( SequenceManager.IsTutorial() ){
			_autoButton.gameObject.SetActive(false);
		}

		// Manager references are cached here; PauseGame, OnPauseButton and the other handlers
		// dereference them without checks.
		_battleManager = BattleManager.Get();
		_enemyManager = EnemyManager.Get();
		_interfaceManager = InterfaceManager.Get();
		_sePlayer = SoundManager.GetSePlayer();
		_CommandCount = 0;

		// Applies the saved auto-battle flag at startup. SetFastBattle is not called here, so the
		// saved fast-play flag takes effect only when a caller invokes it.
		SetAutoBattle();
	}

	/// <summary>
	/// Copies DataManager.battle.autoBattle onto the global Constants.WARRIOR_RADIUS (10.8 when on,
	/// 1.8 when off) and onto the button sprites. OnAutoPlayButton writes the same pairs when it
	/// toggles.
	/// </summary>
	public void SetAutoBattle()
	{
		if( DataManager.battle.autoBattle == true ){
			Constants.WARRIOR_RADIUS = 10.8f;
			_autoSpriteBase.spriteName = "main_gui_button_menu_a";
			_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_02";
		}
		else{
			Constants.WARRIOR_RADIUS = 1.8f;
			_autoSpriteBase.spriteName = "main_gui_button_menu";
			_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_01";
		}
	}
	/// <summary>
	/// Applies the saved fast-play flag as battle speed 2 or 1 and sets the matching sprites. It
	/// uses _battleManager, so it must follow Start.
	/// </summary>
	public void SetFastBattle()
	{
		if (DataManager.battle.fastPlay == true) {
			_battleManager.SetBattleSpeed( 2.0f );
			_fastSpriteBase.spriteName = "main_gui_button_menu_a";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_02";
		}
		else {
			_battleManager.SetBattleSpeed( 1.0f );
			_fastSpriteBase.spriteName = "main_gui_button_menu";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
		}
	}
	public void Update()
	{
		// The back key opens the pause menu unless the sequence manager blocks input or a pause
		// dialog already exists. OnPauseButton then applies its own guards.
		if( SequenceManager.IsAndroidBack() ){
			if( SequenceManager.GetBlockFlag() == false ){
				if( _pauseDialog == null ){
					OnPauseButton();
				}
			}
		}
		//	ピリカ関連のチュートリアルを出す
		switch (_pilicaState) {
			case PilicaHelpState.Wait: {
				bool isDrop = false;
				// The boss-dead check applies only when SetPilicaHelp(true) stored a rule whose
				// p_help is set.
				if (_battleRule != null && _battleRule.p_help) {
					isDrop = _enemyManager.isBossWave_BossDead();
				}
				// The helper is hidden and the state goes idle if the boss died under that rule,
				// boss mode ended, or the sequence left Battle.
				if (isDrop || !_enemyManager.IsBossMode() || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle) {
					//	ピリカのヘルプを破棄
					_pilicaHelp.HidePilica();
					_pilicaState = PilicaHelpState.Max;
				}
				else {
					//	メッセージ更新
					if (0.0f < _pilicaMsgCounter) {
						_pilicaMsgCounter -= Time.deltaTime;
						if (_pilicaMsgCounter <= 0.0f) {
							_pilicaHelp.SetPilicaMsg(Localization.instance.Get("ID_PILICA_MESSAGE"));
						}
					}
					//	ヘルプカウンタ更新
					_pilicaCounter -= Time.deltaTime;
					// When the countdown reaches zero, the helper is called in and the state moves
					// to Helping.
					if (_pilicaCounter <= 0.0f) {
						_pilicaHelp.SetHelpPilica();
						_pilicaState = PilicaHelpState.Helping;
					}
				}
				} break;
			case PilicaHelpState.Helping: {
				// Leaving boss mode or the Battle sequence sends the helper out and goes idle.
				if (!_enemyManager.IsBossMode() || _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle) {
					//	ピリカのヘルプを退場させるよ
					_pilicaHelp.SetPilicaOut();
					_pilicaState = PilicaHelpState.Max;
				}
				else if (_pilicaHelp.IsPilicaHelpEnd()) {
					//	ヘルプ終わったので待機へ
					if (DataManager.raid.useSuperSoul || DataManager.raid.usingSoul == 3) {
						_pilicaCounter = _superPilicaWaitTime;
					}
					else {
						_pilicaCounter = _pilicaWaitTime;
					}
					_pilicaState = PilicaHelpState.Wait;
				}

				} break;
			default : break;
		}

		// Runs every frame, including while paused, so the select overlay keeps sliding.
		update_CharaSelect();
	}
	
	public void OnDestroy()
	{
		_lastTreasureIcon = null;
		_pauseDialog = null;
		_giveUpDialog = null;
		_pilicaHelp = null;
		_pauseSelectPlayerCharaPanel = null;
		_pauseSelectBG_trans = null;

		_battleManager = null;
		_enemyManager = null;
		_interfaceManager = null;
		_sePlayer = null;
	}

	/**
	 * @brief インゲームGUIの全体をオフにする
	 */
	public void SetHide()
	{
		_battleGuiRoot.SetActive( false );
	}

	public void SetWaveNum( int num, int max )
	{
		// Updates only when num changes and is positive. For example, (3, 5) shows "WAVE 3/5" and
		// starts a flash; a later call with num 3 and a different max changes nothing.
		if( _nNowWave != num ){
			_nNowWave = num;

			if( _nNowWave > 0 ){
				_txtWaveInfo.text = "WAVE " + num + "/" + max;

				StartCoroutine( AnimWaveInfo() );
			}
		}
	}

	public void SetBossWarning()
	{
		// Shows the warning object for 1.5 seconds, then hides it.
		StartCoroutine( AnimateBossWarning() );
	}

	public void SetPilicaHelp( bool showPilicaMsg )
	{
		// The helper panel is instantiated under _nullAnchor on the first call and reused
		// afterwards.
		if( _pilicaHelp == null ){
			GameObject obj = NGUITools.AddChild( _nullAnchor,
				( GameObject )Resources.Load( "2D/Prefab/Battle/Panel_PilicaHelp" )  );
			_pilicaHelp = obj.GetComponent<PanelPilicaHelp>();
		}

		// Each call re-arms the Wait countdown, even if help is already running.
		_pilicaState = PilicaHelpState.Wait;
		if (DataManager.raid.useSuperSoul || DataManager.raid.usingSoul == 3) {
			_pilicaCounter = _superPilicaWaitTime;
		}
		else {
			_pilicaCounter = _pilicaWaitTime;
		}
		if (showPilicaMsg) {
			// Example: with the 13 s super-soul wait, the message fires after 11 s.
			_pilicaMsgCounter = _pilicaCounter - 2.0f;

			// A stored rule enables Update's boss-dead check; null disables it.
			_battleRule = DataManager.battle.rule;
		}
		else {
			_pilicaMsgCounter = 0.0f;

			_battleRule = null;
		}
	}

	public PanelResultWin SetPanelResultWin( daBattleEarning earning, bool timeup )
	{
		// Each result method instantiates its prefab under _parentResult, passes the data to
		// SetResult, disables the battle controls and returns the component to the caller.
		GameObject panel = NGUITools.AddChild( _parentResult, _panelResultWin );
		PanelResultWin result = panel.GetComponent<PanelResultWin>();
		result.SetResult( earning, timeup );

		DisableGUI();

		return result;
	}

	public PanelResultLose SetPanelResultLose( bool overLine, int numRevival, int numStone, bool bRaidBoss, float addTime, bool CanContinue )
	{
		GameObject panel = NGUITools.AddChild( _parentResult, _panelResultLose );
		PanelResultLose result = panel.GetComponent<PanelResultLose>();
		result.SetResult( overLine, numRevival, numStone, bRaidBoss, addTime, CanContinue);

		DisableGUI();

		return result;
	}

	public PanelResultCasino SetPanelResultCasino( CasinoRewardData reward, int playTime, int bestTime )
	{
		GameObject panel = NGUITools.AddChild( _parentResult, _panelResultCasino );
		PanelResultCasino result = panel.GetComponent<PanelResultCasino>();
		result.SetResult( reward, playTime, bestTime );

		DisableGUI();

		return result;
	}

	public void BatleDisableGUI()
	{
		DisableGUI();
	}

	public void PauseGame( bool pause )
	{
		// This early return keeps a second pause call from overwriting the saved input flags with
		// the already-disabled state.
		if( _battleManager.IsPause() == pause ){
			return;
		}

		_battleManager.PauseGame( pause );

		if (pause) {
			// The flags must be read before EnableInput changes them.
			_preTouchFlag = _interfaceManager.IsEnableInputTouch ();
			_preSPButtonFlag = _interfaceManager.IsEnableInputSPButton ();
			_interfaceManager.EnableInput (
				false,
				false,
				false,
				true
			);
		} else {
			// Restores the touch and SP-button state saved at pause.
			_interfaceManager.EnableInput (
				_preTouchFlag,
				true,
				_preSPButtonFlag,
				true
			);
		}
	}

	public void ProduceTreasureBox( int posNo, Vector3 pos3d, TreasureType type, bool isRaid )
	{
		// The 3D point is converted to GUI space with z flattened to 0. The icon starts there and
		// moves to _treasurePos[posNo], so posNo must be a valid index.
		Vector3 pos = CameraManager.Get().GetPositionWorldToGui( pos3d );
		pos.z = 0.0f;

		GameObject obj = NGUITools.AddChild( _nullTreasure, ( GameObject )Resources.Load( "2D/Prefab/Battle/TreasureIcon" ) );
		_lastTreasureIcon = obj.GetComponent<TreasureIcon>();
		_lastTreasureIcon.SetIcon( pos, type, isRaid );
		_lastTreasureIcon.MoveTo( _treasurePos[posNo].localPosition );

		// For raid drops, the bonus popup is a child of the icon, 100 units above it, so it
		// follows the icon. The icon also gets a 2-second wait time.
		if( isRaid ){
			GameObject pop = NGUITools.AddChild( obj, ( GameObject )Resources.Load( "2D/Prefab/Battle/Panel_DefeatBonus" ) );

			Vector3 tmppos = pop.transform.localPosition;
			tmppos.y += 100.0f;
			pop.transform.localPosition = tmppos;

			_lastTreasureIcon.SetWaitTime( 2.0f );
		}
	}

	public bool IsEndTreasureEffect()
	{
		// Returns true when no icon exists yet or the last one has stopped moving.
		if( _lastTreasureIcon != null && _lastTreasureIcon.IsMove() == true ){
			return false;
		}
		return true;
	}

	/// <summary>
	/// Turns off the pause, fast, range and skill controls but not the auto button. It forces the
	/// battle unpaused at speed 1 and resets the fast sprites without touching
	/// DataManager.battle.fastPlay, then hides the helper panel if one exists.
	/// </summary>
	void DisableGUI()
	{
		_pauseButton.enabled = false;
		_fastButton.enabled = false;
		_rangeButton.isEnabled = false;
		_skillButton.isEnabled = false;

		_battleManager.PauseGame( false );
		_battleManager.SetBattleSpeed( 1.0f );
		_fastSpriteBase.spriteName = "main_gui_button_menu";
		_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
		
		if( _pilicaHelp != null ){
			_pilicaHelp.HidePilica();
			_pilicaState = PilicaHelpState.Max;
		}
	}

	IEnumerator AnimWaveInfo()
	{
		// Alternates red and the original color 8 times at 0.1 s each, 1.6 s in total, ending on
		// the color captured here.
		Color col = _txtWaveInfo.color;
		for( int i=0; i<8; ++i ){
			_txtWaveInfo.color = Color.red;
			yield return new WaitForSeconds( 0.1f );
			_txtWaveInfo.color = col;
			yield return new WaitForSeconds( 0.1f );
		}

		yield return 0;
	}

	IEnumerator AnimateBossWarning()
	{
		_nullBossWarning.SetActive( true );
		yield return new WaitForSeconds( 1.5f );
		_nullBossWarning.SetActive( false );

		yield return null;
	}

	public void OnPauseButton()
	{
		// Guards: the sequence must be Battle, the game must not already be paused, and the pause
		// button must be enabled. DisableGUI turns that button off, so results and give-up block
		// further pauses.
		if( _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle ){
			return;
		}
		if( _battleManager.IsPause() == true ){
			return;
		}
		if( _pauseButton.enabled == false ){
			return;
		}

		if( _mode == eMode.Standby ){
			_mode = eMode.PauseMenu;
			PauseGame( true );
			CreatePauseDialog();
			_sePlayer.PlaySE( "SE_TOUCH" );
		}
	}

	/// <summary>
	/// Uses the same guards as OnPauseButton but opens the select overlay. com chooses the slide
	/// direction.
	/// </summary>
	public void StartCharaSelectPanel( DragMarker.eFaceFlickCommand com ){
		if (_battleManager.GetBattleSequence () != BattleManager.eBattleSeq.Battle) {
			return;
		}
		if (_battleManager.IsPause () == true) {
			return;
		}
		if (_pauseButton.enabled == false) {
			return;
		}

		if (_mode == eMode.Standby) {
			_mode = eMode.PauseMenu;
			PauseGame (true);
			CreateCharaSelect (com);
			_sePlayer.PlaySE ("SE_TOUCH");
		}
	}

	void OnFastPlayButton()
	{
		if( _fastButton.enabled == false ){
			return;
		}

		// Toggles on the current speed rather than the saved flag, so any speed other than 1
		// counts as fast.
		if( _battleManager.GetBattleSpeed() != 1.0f ){
			DataManager.battle.fastPlay = false;
			_battleManager.SetBattleSpeed( 1.0f );
			_sePlayer.PlaySE( "SE_CANCEL" );
			_fastSpriteBase.spriteName = "main_gui_button_menu";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
		}else{
			DataManager.battle.fastPlay = true;
			_battleManager.SetBattleSpeed( 2.0f );
			_sePlayer.PlaySE( "SE_TOUCH" );
			_fastSpriteBase.spriteName = "main_gui_button_menu_a";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_02";
		}
	}

	private void OnAutoPlayButton()
	{
		if( _autoButton.enabled == false ){
			return;
		}

		// Flips the saved flag and writes the same radius and sprites as SetAutoBattle.
		if( DataManager.battle.autoBattle == true ){
			DataManager.battle.autoBattle = false;
			Constants.WARRIOR_RADIUS = 1.8f;
			_sePlayer.PlaySE( "SE_CANCEL" );
			_autoSpriteBase.spriteName = "main_gui_button_menu";
			_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_01";
		}else{
			DataManager.battle.autoBattle = true;
			Constants.WARRIOR_RADIUS = 10.8f;
			_sePlayer.PlaySE( "SE_TOUCH" );
			_autoSpriteBase.spriteName = "main_gui_button_menu_a";
			_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_02";
		}
	}

	private void CreatePauseDialog()
	{
		// An existing dialog is reused. This is how GiveUpCallback's "No" brings back the
		// dismissed pause dialog.
		if( _pauseDialog == null ){
			GameObject obj = NGUITools.AddChild( _battleGuiRoot, ( GameObject )Resources.Load( "2D/Prefab/Common/Panel_Common" ) );
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -600.0f );
			_pauseDialog = obj.GetComponent< PanelCommonDialog >();
		}

		if (SequenceManager.IsTutorial()) {
			_pauseDialog.SetCommonDialog( gameObject, "PauseCallback", PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Pause",  string.Empty, true, false );
			_pauseDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_DO_CONTINUE" ) );
		} else {
			// Outside the tutorial, the cancel button carries the localized give-up text, and
			// PauseCallback identifies the pressed button by comparing against that text.
			_pauseDialog.SetCommonDialog( gameObject, "PauseCallback", PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Pause",  string.Empty, true, true );
			_pauseDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_DO_CONTINUE" ) );
			_pauseDialog.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_GIVEUP" ), false );
		}
	}

	private void CreateCharaSelect( DragMarker.eFaceFlickCommand com ){
		// The overlay is built only when none exists. It stays until selectPlayerChara destroys
		// it.
		if (_pauseSelectPlayerCharaPanel == null) {
			var player_list = _battleManager.GetMemberList (eCharaType.PLAYER, true, false, true, false);
			var y_offset = 170.0f;

			var prefab_obj = (GameObject)Resources.Load ("2D/Prefab/Battle/Panel_pauseSelect");
			_pauseSelectPlayerCharaPanel = (GameObject)GameObject.Instantiate (Resources.Load ("2D/Prefab/Battle/Panel_pauseSelectPanel"));
			var tr = _pauseSelectPlayerCharaPanel.transform;
			tr.parent = _battleGuiRoot.transform;
			tr.localPosition = new Vector3 (0.0f, 0.0f, -500.0f);
			tr.localScale = Vector3.one;
			tr.localRotation = Quaternion.identity;

			// The BG world position is captured after parenting and placing the panel. Every
			// animation frame writes it back, so the background stays put while the panel slides.
			_pauseSelectBG_GlobalPos = tr.FindChild ("BG").position;
			_pauseSelectBG_trans = tr.FindChild ("BG");
			( _pauseSelectBG_trans.GetComponent<UIButtonMessage>() as UIButtonMessage ).target = gameObject;
			( _pauseSelectBG_trans.GetComponent<UIButtonMessage>() as UIButtonMessage ).functionName = "selectPlayerChara_BackPanel";

			var num = player_list.Count;
			var index = 0;
			var y_chg = y_offset * num * 0.5f * -1.0f + y_offset * 0.5f;
			// There are seven slots; fewer members fill the last ones. For example, 3 members give
			// start_index 4 and use slots 4, 5 and 6; 7 or more members start at 0, and members
			// past the seventh are skipped.
			var start_index = 7 - Mathf.Min (num, 7);
			// The slot grid is 170 apart, rows at y 110, -60 and -230. Slot 0 is (210, 110), slot
			// 1 is (380, 110), slots 2 to 4 run x 40 to 380, and slots 5 and 6 are (40, -230) and
			// (210, -230).
			var base_pos_list = new Vector2[]{
				new Vector2{x = 380.0f - y_offset * 1.0f, y = -230.0f + y_offset * 2.0f},
				new Vector2{x = 380.0f - y_offset * 0.0f, y = -230.0f + y_offset * 2.0f},
				new Vector2{x = 380.0f - y_offset * 2.0f, y = -230.0f + y_offset * 1.0f},
				new Vector2{x = 380.0f - y_offset * 1.0f, y = -230.0f + y_offset * 1.0f},
				new Vector2{x = 380.0f - y_offset * 0.0f, y = -230.0f + y_offset * 1.0f},
				new Vector2{x = 380.0f - y_offset * 2.0f, y = -230.0f + y_offset * 0.0f},
				new Vector2{x = 380.0f - y_offset * 1.0f, y = -230.0f + y_offset * 0.0f},
			};

			var chara_tex_manager = _interfaceManager.GetCharaTexManager ();
			var playerManager = PlayerManager.Get ();

			player_list.ForEach (cb => {
				//	もう表示しない
				if (index >= 7) {
					return;
				}

				var pobj = (GameObject)NGUITools.AddChild (_pauseSelectPlayerCharaPanel, prefab_obj);
				{
					var p_i = (start_index + index) % 7;
					pobj.transform.localPosition = new Vector3(
						base_pos_list[p_i].x,
						base_pos_list[p_i].y,
						-550.0f
					);
				}

				var pbutton = pobj.GetComponent<PanelBattleGUI_SelectChara> ();
				// Tapping a face calls Select, which passes this member to selectPlayerChara.
				pbutton._lamdaCallback = selectPlayerChara;
				pbutton._selectChara = cb;

				//	ステータスを設定するよ
				var ctex = chara_tex_manager.GetFaceTexture (cb._param.cid);
				pbutton.setTexture (ctex);
				var param = cb._param;

				var status_gage = InterfaceManager.CreateStatusGage ();
				{
					var scale = new Vector3 (0.9f, 0.9f, 1.0f);
					var status_gage_pos = new Vector3 (0.0f, 70.0f, 0.0f);
					{
						// HP percent is floored, for example hp 450 with inv_hpMax 1/600 gives 75.
						// scale[1] passes the y component, 0.9.
						status_gage.Initialize (Mathf.FloorToInt (100.0f * (param.hp * param.inv_hpMax)), Vector3.zero, Vector3.zero, scale[1], cb._type, param.isHelper, param.isFriend, param.isSPHelper);
					}
					status_gage.transform.parent = pobj.transform;
					status_gage.transform.localPosition = status_gage_pos;
					// The jem is lit only for a living member with enough mana, no silence, no
					// steel guard, not in the Skill state and not in a skill action. Dead members
					// keep both flags false.
					var isEnableJem = false;
					var isSilent2D = false;
					if (cb.IsAlive()){
						isSilent2D = cb._charaStatus.isSilent();
						isEnableJem = _interfaceManager.GetManaGagePanel().IsExistEnoughMana(cb);
						isEnableJem = isEnableJem && !isSilent2D;
						isEnableJem = isEnableJem && (!cb._charaStatus.isSteelGuard());
						isEnableJem = isEnableJem && (cb.GetState() != eCharaState.Skill);
						isEnableJem = isEnableJem && (cb.isSkillAction == false);
					}
					if (cb._type == eCharaType.PLAYER) {
						// The SP jem and silence mark are shown only for player members that are
						// not helpers, or are friend helpers.
						if (param.isHelper == false || param.isFriend == true) {
							status_gage.SetSPJem (Constants.GetJobMana (param.jobType), isEnableJem, playerManager.GetSkillChainTime (cb));
							status_gage.SetSilent2D (isSilent2D);
						}
					}

					var isChain = playerManager.isSkillChained (cb);
					if (isChain) {
						status_gage.SetResultText (
							"Chain!!",
							Color.red,
							1.0f,
							TxtDamage.eMoveType.NoMove,
							TxtDamage.eIconType.None
						);
					}
				}
				pbutton._statusGage = status_gage;

				++index;
			});

			//	パネルは加算式でアニメーションしていく。tweenを使ってないのは自前の仕様があるから。
			if (com != DragMarker.eFaceFlickCommand.kDoubleClick) {
				_bPauseSelect_AnimStart = true;
				_fPauseSelect_AnimStartTime = System.DateTime.UtcNow;
				switch (com) {
				case DragMarker.eFaceFlickCommand.kRight: _pauseSelect_StartPos = new Vector3 (-Screen.width, 0.0f, -500.0f); break;
				case DragMarker.eFaceFlickCommand.kLeft: _pauseSelect_StartPos = new Vector3 (Screen.width, 0.0f, -500.0f); break;
				case DragMarker.eFaceFlickCommand.kUp: _pauseSelect_StartPos = new Vector3 (0.0f, -Screen.height, -500.0f); break;
				case DragMarker.eFaceFlickCommand.kDown: _pauseSelect_StartPos = new Vector3 (0.0f, Screen.height, -500.0f); break;
				default: break;
				}
				_pauseSelect_EndPos = new Vector3 (0.0f, 0.0f, -500.0f);
				var t = _pauseSelectPlayerCharaPanel.transform;
				t.localPosition = _pauseSelect_StartPos;
				_pauseSelectBG_trans.position = _pauseSelectBG_GlobalPos;
			}
		}
	}

	public void selectPlayerChara_BackPanel()
	{
		selectPlayerChara (null);
	}
	/// <summary>
	/// A null sel means cancel: nothing is selected, but the double tap is still reset, the game
	/// unpauses, mode returns to Standby and the overlay is destroyed.
	/// </summary>
	public void selectPlayerChara( CharaBehavior sel )
	{
		if(sel != null){
			_interfaceManager._dragMarker.SelectPlayerCharacter(sel);
		}
		_interfaceManager._dragMarker.ResetDoubleTap ();

		PauseGame( false );

		_mode = eMode.Standby;

		if( _pauseSelectPlayerCharaPanel != null ) {
			var tr = _pauseSelectPlayerCharaPanel.transform;
			for (int i = 0; i < tr.GetChildCount (); ++i) {
				var child = tr.GetChild (i);
				GameObject.Destroy (child.gameObject);
			}
			GameObject.Destroy (_pauseSelectPlayerCharaPanel);
			_pauseSelectPlayerCharaPanel = null;
		}
		// Stops the slide so update_CharaSelect doesn't touch the destroyed panel.
		_bPauseSelect_AnimStart = false;
	}

	void update_CharaSelect()
	{
		if (_bPauseSelect_AnimStart == true) {
			// Elapsed milliseconds over 200 give the rate; for example, 50 ms gives 0.25, a
			// quarter of the way. At 1 or above, the panel snaps to the end and the BG reference
			// is cleared.
			var eslaped = (long)( System.DateTime.UtcNow - _fPauseSelect_AnimStartTime ).TotalMilliseconds;
			var rate = (float)eslaped / (float)_fPauseSelect_AnimAllTime;
			var t = _pauseSelectPlayerCharaPanel.transform;
			if (rate >= 1.0f) {
				//	終了
				_bPauseSelect_AnimStart = false;
				t.localPosition = _pauseSelect_EndPos;
				_pauseSelectBG_trans.position = _pauseSelectBG_GlobalPos;
				_pauseSelectBG_trans = null;
			}
			else {
				var dpos = _pauseSelect_EndPos - _pauseSelect_StartPos;
				var cpos = _pauseSelect_StartPos + dpos * rate;
				t.localPosition = cpos;
				_pauseSelectBG_trans.position = _pauseSelectBG_GlobalPos;
			}
		}
	}

	void PauseCallback( string buttonName )
	{

		// Any label other than give-up counts as continue. The give-up path leaves _pauseDialog
		// set and the battle paused, so the back key won't open a second pause dialog.
		if( buttonName == Localization.instance.Get("ID_UI_GIVEUP") ){
			//	やめる
			if( _pauseDialog != null ){
				_pauseDialog.Dismiss();
				CreateGiveUpDialog();
				_sePlayer.PlaySE( "SE_TOUCH" );
			}
		}else{
			//	つづける
			if( _pauseDialog != null ){
				_pauseDialog.Dismiss( true );
				Destroy( _pauseDialog.gameObject );
				_pauseDialog = null;
				_mode = eMode.Standby;
				PauseGame( false );
				_sePlayer.PlaySE( "SE_CANCEL" );
			}
		}
	}

	void CreateGiveUpDialog()
	{
		if( _giveUpDialog == null ){
			GameObject obj = NGUITools.AddChild( _battleGuiRoot, ( GameObject )Resources.Load( "2D/Prefab/Common/Panel_Common") );
			obj.transform.localPosition = new Vector3( 0.0f, 0.0f, -600.0f );
			_giveUpDialog = obj.GetComponent< PanelCommonDialog >();
		}

		string title = Localization.instance.Get( "ID_MSG_BATTLE_QUIT_TITLE" );
		string msg = Localization.instance.Get( "ID_MSG_BATTLE_QUIT" );
		_giveUpDialog.SetCommonDialog( gameObject, "GiveUpCallback", PanelCommonDialog.TitleType.TextOnly, title, msg, true, true );
		_giveUpDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_YES"));
		_giveUpDialog.SetCancelButtonTxt( Localization.instance.Get("ID_UI_NO"));
 	}

	private void GiveUpCallback( string buttnName  )
	{
		// Yes disables the controls, which also unpauses the battle, and requests the give-up. No
		// drops the reference and reopens the kept pause dialog.
		if( buttnName == Localization.instance.Get("ID_UI_YES")){
			DisableGUI();
			_giveUpDialog.Dismiss( true );
			_battleManager.RequestGiveUp();
			_sePlayer.PlaySE( "SE_TOUCH" );
		}else{
			_giveUpDialog.Dismiss( true );
			_giveUpDialog = null;
			CreatePauseDialog();
			_sePlayer.PlaySE( "SE_CANCEL" );
		}
	}
}
