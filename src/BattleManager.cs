/*
 * Runs one battle scene as a state machine. FixedUpdate dispatches on _battleSeq, which moves from
 * asset loading and a short ready delay into party and enemy generation, then the fight, then the
 * win, lose, time-up or casino result panels, and finally hands off to the next scene. Characters
 * join the shared lists through addCharaBehavior and leave through deleteCharaBehavior. The Find*,
 * GetMemberList and GetMemberCount queries filter those lists for targeting, and UpdateBattle
 * scans them each step to decide victory or defeat. Play time, the raid limit time and the
 * time-attack medal display advance in UpdateTime by the fixed step. The _Mission_ counters are
 * bumped during the fight and serialized by makeMissionBattle into the string sent with every
 * battleResult request.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A MonoBehaviour whose Awake, Start, Update, FixedUpdate and OnDestroy drive the battle. Get
/// hands out the one instance stored in Awake.
/// </summary>
public class BattleManager : MonoBehaviour
{
	// インスタンス
	private static BattleManager	_instance = null;

	public GameObject 				_CharaPrefab;			// 共通キャラプレハブ

	public enum eBattleFieldType{
		kNormal = 0,
		kBattle2,
		kBattle3,
	};
	public eBattleFieldType _kBattleFieldType;

	/// <summary>
	/// FixedUpdate has handlers for Init, Loading, BattleReady, BattleWait, Battle, WinWait,
	/// ResultWin, ResultLose, ResultTimeUp and ResultCasino. ReportWait and NextScene have no work,
	/// and DebugSelect, DebugSelectWait and BattleReadyWait have no case at all. The manager
	/// therefore idles in those states while it waits for a server reply or a scene change.
	/// </summary>
	public enum eBattleSeq{
		DebugSelect = 0,
		DebugSelectWait,
		Init,
		Loading,
		BattleReadyWait,
		BattleReady,
		BattleWait,
		Battle,
		WinWait,
		ResultWin,
		ResultLose,
		ResultTimeUp,
		ReportWait,
		NextScene,
		ResultCasino,
	};

	/// <summary>
	/// Counted play time in seconds. It is read and written only through the BattlePlayTime
	/// property. UpdateTime advances it only while a real wave is running, and getIntPlayTime turns
	/// it into hundredths of a second before it is reported or compared with medal times.
	/// </summary>
	private MemShuffle.ParamS_float	_BattlePlayTime = new MemShuffle.ParamS_float(0.0f);
	/// <summary>
	/// Continues taken in this battle. It rises by one for each accepted continue in
	/// UpdateResultLose and is reported as this count plus one, both as the "cc" key and as the
	/// tryCount candidate.
	/// </summary>
	private MemShuffle.ParamS_int _nNumTry = new MemShuffle.ParamS_int(0); // クエストを何回挑戦したか

	/// <summary>
	/// The mission counters serialized by makeMissionBattle, each under the key taken from its
	/// suffix. In this class they change through the Mission_ methods, through ProduceTreasureBox
	/// (box), and through UpdateBattle, which resets es on every battle end and recounts it on a
	/// win.
	/// </summary>
	internal MemShuffle.ParamS_int			_Mission_ms = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_md = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_sc1 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_sc2 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_sc3 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_sc4 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_es = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_at = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_he = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_da = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_ba = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_bu = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_j_se = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_j_ki = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_j_yu = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_j_ma = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_j_so = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_za = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_da = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_to = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_yu = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_ma = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_se = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_ke = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_ju = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_w_so = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_box = new MemShuffle.ParamS_int( 0 );
	/// <summary>
	/// Rebuilt by Mission_CountJobWeapon. It holds the cid of each party member that is neither
	/// helper nor friend, in player-list order, and is written out as the "cid" array.
	/// </summary>
	internal List<MemShuffle.ParamS_int>	_Mission_CIDList = new List<MemShuffle.ParamS_int>();
	/// <summary>
	/// Holds the cid of a helper or friend party member. If several qualify, the last one in the
	/// player list is kept, because each assignment overwrites the previous one.
	/// </summary>
	internal MemShuffle.ParamS_int			_Mission_FID = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_um1 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_um2 = new MemShuffle.ParamS_int( 0 );
	internal MemShuffle.ParamS_int			_Mission_um3 = new MemShuffle.ParamS_int( 0 );
	/// <summary>
	/// Start at -1, which is also the value Mission_FinishJob and Mission_FinishWeapon store for a
	/// job or weapon outside their mapping. An unset entry and an unmapped one are therefore
	/// reported the same way.
	/// </summary>
	internal MemShuffle.ParamS_int			_Mission_fj = new MemShuffle.ParamS_int( -1 );
	internal MemShuffle.ParamS_int			_Mission_fw = new MemShuffle.ParamS_int( -1 );
	internal MemShuffle.ParamS_int			_Mission_fo = new MemShuffle.ParamS_int( 0 );

	/// <summary>
	/// Wraps _BattlePlayTime so the rest of the class can use it like a plain float.
	/// </summary>
	private float				BattlePlayTime {
		get{
			return _BattlePlayTime.Value;
		}
		set{
			_BattlePlayTime.Value = value;
		}
	}
	/// <summary>
	/// Converts seconds to whole hundredths, truncating toward zero. For example, 12.345 s becomes
	/// 1234. Medal thresholds, the best time and the reported play time all use this unit.
	/// </summary>
	private int getIntPlayTime(float time) {
		int iTime = (int)(time*100.0f);
		return iTime;
	}

	/// <summary>
	/// Set in UpdateInit from the quest's is_casino flag. It selects the time-attack BGM, the medal
	/// timer and the casino branch after a win.
	/// </summary>
	internal bool isBattleTimeAttack { get { return _bBattleTimeAttack; } }

	/// <summary>
	/// Called once per accepted continue. GetContinueCount returns the raw count, without the +1
	/// that is applied when it is reported.
	/// </summary>
	public void IncContinueCount() { _nNumTry.Value++; }
	public int GetContinueCount() { return _nNumTry.Value; }

	/// <summary>
	/// The current state. Awake starts it at Init, and each Update* handler moves it forward by
	/// assigning the next value.
	/// </summary>
	eBattleSeq				_battleSeq;			// バトルシーケンス

	/// <summary>
	/// _gameSpeed remembers the chosen speed so PauseGame can restore it. While paused,
	/// Time.timeScale stays 0 and SetBattleSpeed only records the new value.
	/// </summary>
	private bool			_isGamePaused;		// ゲーム中断フラグ
	private float			_gameSpeed;			// ゲームスピード

	/// <summary>
	/// _aChara holds every registered character, and _aChara_Player and _aChara_Enemy split the
	/// same objects by _type. An enemy deleted without force leaves all three lists and moves to
	/// the wave-dead list. A player deleted without force stays in _aChara and _aChara_Player, only
	/// deactivated.
	/// </summary>
	List<CharaBehavior>		_aChara;			// CharaBehavior
	List<CharaBehavior>		_aChara_Player;		// PlayerのみデータList
	List<CharaBehavior>		_aChara_Enemy;		// EnemyのみデータList

	/// <summary>
	/// Enemies in this list keep their GameObjects until deleteAllWaveDeadEnemy destroys them when
	/// the battle ends. The player list only records references and is cleared without destroying
	/// anything.
	/// </summary>
	List<CharaBehavior>		_aChara_PlayerWaveDead;	// WaveClear後も残るPlayerList
	List<CharaBehavior>		_aChara_EnemyWaveDead;	// WaveClear後も残るEnemyList

	internal bool isNPCBattle { get { return _bNPCBattle; } }

	/// <summary>
	/// Chosen in UpdateInit by matching _bgmID against DataManager.battle.bgm. If nothing matches,
	/// it falls back to Constants._battleBGMDefault.
	/// </summary>
	sBattleBGM				_bgmTable;			// BGMテーブル

	/// <summary>
	/// The number of boxes produced so far. ProduceTreasureBox passes it as the slot index and
	/// refuses further boxes once it reaches 4.
	/// </summary>
	int						_treasureNum;		// TreasureBox生成数
	float					_bossLine;			// ボスキャラが進んで良い下限のX座標
	float					_bossLineDistance;	// _bossLineから充分に離す距離

	/// <summary>
	/// Total fixed-step seconds spent in the Battle state, including wave-bonus periods. That is
	/// the difference from BattlePlayTime, which pauses during them. GetBattleTime exposes it.
	/// </summary>
	float					_battleTime;

	/// <summary>
	/// The raid countdown in seconds, loaded from DataManager.battle.timeLimit in Awake and reduced
	/// in UpdateTime. _fContinueAddLimitTime comes from config and is the amount added back on each
	/// raid continue.
	/// </summary>
	float					_limitTime;
	float					_fContinueAddLimitTime;
	/// <summary>
	/// -1 means no count-up animation is running. After a raid continue both fields become 0.7 s,
	/// and UpdateTime shrinks the first so the displayed limit climbs smoothly to its new value.
	/// </summary>
	float					_fTimeCountupTimer;
	float					_fTimeCountupTimerMAX;

	/// <summary>
	/// A shared countdown reused by several states. Init sets 3 s for BattleReady, a win sets a 15
	/// s timeout for WinWait, and a time-up sets 3 s before reporting. Each state sets it before
	/// the state that reads it begins.
	/// </summary>
	float					_counter;

	PanelResultWin			_resultWin;
	PanelResultLose			_resultLose;

	PanelCommonDialog		_cmnDialog;

	BattleTutorial			_tutorial;	// チュートリアル

	PanelResultCasino		_resultCasino;

	/// <summary>
	/// Time-attack settings read from the quest in UpdateInit. Gold and silver thresholds are in
	/// hundredths of a second and stay -1 when the quest has no casino reward. Any value that is
	/// not positive switches the medal frame to kNONE.
	/// </summary>
	bool					_bBattleTimeAttack;
	int						_BattleTime_Gold;
	int						_BattleTime_Silver;
	CasinoRewardData		_BattleCasinoRewardData;

	/// <summary>
	/// The time_record of the current quest, handed to the casino result panel together with the
	/// play time. It stays 0 when the quest has no current record.
	/// </summary>
	int						_TimeAttackBestTime;
	/// <summary>
	/// 1 allows a continue and 0 forbids it. UpdateInit sets it from the quest's disable_continue
	/// flag, and UpdateBattleWait overrides it in raid mode from the raid info.
	/// </summary>
	private MemShuffle.ParamS_int _bCanContinue = new MemShuffle.ParamS_int(1);

	/// <summary>
	/// Becomes true when the lose panel appears. RequestGiveUp combines it with _bCanContinue to
	/// decide whether the give-up confirmation dialog is shown.
	/// </summary>
	bool					_bLoseDialog;

	bool					_bNPCBattle;
	/// <summary>
	/// True only when the user's BGM volume was above zero at init. UpdateBGM, the win jingle and
	/// every BGM fade-out in this class are skipped while it is false.
	/// </summary>
	bool					_bBGMLoad;

	/// <summary>
	/// Counts rendered frames in Update, not fixed steps, so it keeps advancing while
	/// Time.timeScale is 0.
	/// </summary>
	int						_nFrameCount;

	public int FrameCount { get { return _nFrameCount; } }

	/// <summary>
	/// These scene parents are looked up by name in Awake. The named objects must exist, because
	/// GameObject.Find returns null otherwise and reading .transform then throws.
	/// </summary>
	private Transform		_Group_Chara;
	public Transform Group_Chara { get { return _Group_Chara; } }
	private Transform		_Group_Enemy;
	public Transform Group_Enemy { get { return _Group_Enemy; } }
	private Transform		_Group_Bullet;
	public Transform Group_Bullet { get { return _Group_Bullet; } }
	private Transform		_Group_Other;
	public Transform Group_Other { get { return _Group_Other; } }
	private Transform		_Group_Effect;
	public Transform Group_Effect { get { return _Group_Effect; } }

	/// <summary>
	/// Always returns false, so every caller takes the non-debug path.
	/// </summary>
	public bool isDebugBattle() {
		return false;
	}

	/// <summary>
	/// Singletons fetched in Start and used from UpdateInit onward. OnDestroy clears the first
	/// four.
	/// </summary>
	EnemyManager		_enemyManager;
	PlayerManager		_playerManager;
	InterfaceManager	_interfaceManager;
	GroundManager		_groundManager;
	daBattle			_DataManager_battle;

	/// <summary>
	/// Walls and thrown bombs registered by other objects. forceClearWall destroys every live entry
	/// when a continue resumes the battle.
	/// </summary>
	private List<Transform>		_arrayWallTransform = new List<Transform>(5);
	private List<BombThrowCtrl>	_arrayBombTransform = new List<BombThrowCtrl>(5);
	//------------------------------------------------------------------------
	void Awake()
	{
		// Every lookup has to succeed before the remaining setup runs, because the later fields
		// and the tutorial component are initialised only after these lines.
		_Group_Chara = GameObject.Find("Group_Chara").transform;
		_Group_Enemy = GameObject.Find("Group_Enemy").transform;
		_Group_Bullet = GameObject.Find("Group_Bullet").transform;
		_Group_Other = GameObject.Find("Group_Other").transform;
		_Group_Effect = GameObject.Find("Group_Effect").transform;

		// ランダマイズ設定
		UnityEngine.Random.seed = System.Environment.TickCount;

		// Keeps the first instance. A second BattleManager would still run the rest of Awake but
		// would not be returned by Get.
		if (_instance == null) {
			_instance = this;
		}

		// Init is the entry state, so the first FixedUpdate requests asset loading.
		_battleSeq = eBattleSeq.Init;

		// The numbers are only initial capacities. The lists grow past them when more characters
		// are added.
		_aChara = new List<CharaBehavior>(20);
		_aChara_Player = new List<CharaBehavior>(7);
		_aChara_Enemy = new List<CharaBehavior>(20);
		_aChara_PlayerWaveDead = new List<CharaBehavior>(7);
		_aChara_EnemyWaveDead = new List<CharaBehavior>(20);

		_isGamePaused = false;
		_gameSpeed = 1.0f;

		_treasureNum = 0;
		_bossLine = -1;
		_bossLineDistance = -1.0f;

		_battleTime = 0.0f;

		_limitTime = 0.0f;
		// -1 marks both count-up fields as idle, so UpdateTime adds nothing to the displayed raid
		// time until a continue starts an animation.
		_fTimeCountupTimer = -1;
		_fTimeCountupTimerMAX = -1;

		BattlePlayTime = 0;
		_nNumTry.Value = 0;
		_bBGMLoad = false;

		// Captured once here and reused on every raid continue, both for the amount added to
		// _limitTime and for the lose panel text.
		_fContinueAddLimitTime = DataManager.config.raid_cont_add_time;

		_DataManager_battle = DataManager.battle;

		// デフォルトの背景設定
		CheckBackground();

		// The tutorial component is added only for a tutorial battle. Loading, friend-request
		// waits and other tutorial checks treat a null _tutorial as "not in tutorial".
		if (SequenceManager.IsTutorial() && TutorialManager.IsTutorialBattle()) {
			_tutorial = gameObject.AddComponent<BattleTutorial>();
		}

		// Only raid battles get a limit. In other modes _limitTime stays 0, and IsTimeUp ignores
		// it because it also checks the mode.
		if (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss) {
			_limitTime = _DataManager_battle.timeLimit;
		}

		return;
	}

	//------------------------------------------------------------------------
	static public BattleManager Get()
	{
		return _instance;
	}

	//------------------------------------------------------------------------
	public void PauseGame(bool pause)
	{
		// With Time.timeScale at 0, Unity stops calling FixedUpdate, so the sequence and every
		// timer in this class freeze until the game is unpaused with the stored speed.
		if ( pause ) {
			Time.timeScale = 0;
		}else {
			Time.timeScale = _gameSpeed;
		}
		_isGamePaused = pause;
	}
	//------------------------------------------------------------------------
	public bool IsPause()
	{
		return _isGamePaused;
	}

	//------------------------------------------------------------------------
	public bool IsTimeUp()
	{
		// True only in raid mode once the countdown reaches zero or below. The visual count-up
		// offset is not included, so time added by a continue counts immediately.
		return (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss && _limitTime <= 0.0f);
	}

	//------------------------------------------------------------------------
	public void SetBattleSpeed(float val)
	{
		// The speed takes effect at once unless paused. While paused it is applied later by
		// PauseGame(false).
		_gameSpeed = val;
		if ( ! _isGamePaused) {
			Time.timeScale = _gameSpeed;
		}
	}
	//------------------------------------------------------------------------
	public float GetBattleSpeed()
	{
		return _gameSpeed;
	}

	//------------------------------------------------------------------------
	public float GetBattleTime()
	{
		return _battleTime;
	}

	//------------------------------------------------------------------------
	static public float GetDeltaTime()
	{
		// All state logic runs in FixedUpdate, so every timer subtracts the fixed step. Game speed
		// changes how often FixedUpdate runs rather than this value, so counters still follow
		// scaled game time.
		return Time.fixedDeltaTime;
	}

	//------------------------------------------------------------------------
	public void Start()
	{
		// 遷移完了
		SequenceManager.FinishTransition();

		// 各種管理クラス
		_enemyManager = EnemyManager.Get();
		// UpdateInit relies on these references, so Start has to run before the first FixedUpdate
		// that reaches the Init state.
		_playerManager = PlayerManager.Get();
		_interfaceManager = InterfaceManager.Get();
		_groundManager = GroundManager.Get();

		// Resets the reported wave. The end-of-battle paths later store the current wave plus one.
		DataManager.battle._BattleWave.Value = 0;
	}


	//------------------------------------------------------------------------
	private void CheckBackground()
	{
		// A bg of -1 means no background was given. The default of 10 is replaced by the battleBg
		// of the last played quest's route (for a route quest) or place. If any lookup returns
		// null, 10 is kept.
		if(_DataManager_battle.bg == -1) {
			int bg = 10;

			if (DataManager.quest.lastPlayedQuest != null) {
				QuestDigest digestQuest = DataManager.quest.findDigest(DataManager.quest.lastPlayedQuest.quest_id);
				if (digestQuest != null) {
					daAreaInfo	areaInfo = DataManager.map.getAreaInfo(digestQuest.area_id);
					if (digestQuest.isRouteQuest) {
						daRouteInfo	routeInfo = areaInfo.getRoute(digestQuest.from,digestQuest.to);
						if (routeInfo != null) {
							bg = routeInfo.battleBg;
						}
					}else{
						daPlaceInfo	placeInfo = areaInfo.getPlace(digestQuest.place_id);
						if (placeInfo != null) {
							bg = placeInfo.battleBg;
						}
					}
				}
			}
			_DataManager_battle.bg = bg;
		}
	}

	//------------------------------------------------------------------------
	public void OnDestroy()
	{
		// ゲームスピードを戻しておかないと、後続のゲームで、
		//	無駄に遅くなってしまう
		SetBattleSpeed(1.0f);
		// Clears the singleton so Get no longer returns a manager whose scene is being unloaded.
		_instance = null;

		// バトルを離れるときは、手動管理しているコンポーネントの参照はクリアしておいた方がいいだろう・・・
		_enemyManager = null;
		_playerManager = null;
		_interfaceManager = null;
		_groundManager = null;
		_Group_Chara = null;
		_Group_Enemy = null;
		_Group_Bullet = null;
		_Group_Other = null;
		_Group_Effect = null;

		CharaMarker.ClearRangeMark();
	}
	//------------------------------------------------------------------------

	//------------------------------------------------------------------------
	public void Update()
	{
		// Only counts frames. All battle logic is in FixedUpdate.
		++_nFrameCount;
	}

	//------------------------------------------------------------------------
	public void FixedUpdate()
	{
		// Each handler decides when to change _battleSeq. States without a case do nothing for
		// this step.
		switch (_battleSeq)
		{
		case eBattleSeq.Init:
			UpdateInit();
			break;

		case eBattleSeq.Loading:
			UpdateLoading();
			break;

		case eBattleSeq.BattleReady:
			UpdateBattleReady();
			break;

		case eBattleSeq.BattleWait:
			UpdateBattleWait();
			break;

		case eBattleSeq.Battle:
			UpdateBattle();
			break;

		case eBattleSeq.WinWait:
			UpdateWinWait();
			break;

		case eBattleSeq.ResultWin:
			UpdateResultWin();
			break;

		case eBattleSeq.ResultLose:
			UpdateResultLose();
			break;

		case eBattleSeq.ResultTimeUp:
			UpdateResultTimeUp();
			break;

		case eBattleSeq.ReportWait:
			// 通信待ち
			break;

		case eBattleSeq.ResultCasino:
			UpdateResultCasino();
			break;
		}
	}

	//------------------------------------------------------------------------
	void NextScene(bool isWin)
	{
		// Map is the fallback destination. A loss always goes there, unless the casino branch
		// below overrides it.
		string nextScene = "Map";

		if (isWin) {
			// A win leads to the Reward scene when the earnings contain any card, either as direct
			// card earnings or as a treasure item of card type.
			bool isHaveCardRes = false;
			if (_DataManager_battle.earning.card != null && _DataManager_battle.earning.card.Length > 0) {
				isHaveCardRes = true;
			} else if (_DataManager_battle.earning.treasure != null) {
				foreach (ItemDetail item in _DataManager_battle.earning.treasure) {
					if (item.isCardType) {
						isHaveCardRes = true;
						break;
					}
				}
			}

			// Priority is cards first, then the ending drama (which also passes its drama info to
			// SeqEvent), then the tutorial sequence. Only when none of these applies does the Map
			// default remain.
			if (isHaveCardRes) {
				nextScene = "Reward";
			} else if (_DataManager_battle.hasEndingDrama) {
				// バトルイベントへ
				nextScene = "Event";
				SeqEvent.SetDramaInfo(_DataManager_battle.drama.dramaID, _DataManager_battle.drama.chapter, true, _DataManager_battle.drama);
			} else if (SequenceManager.IsTutorial() && TutorialManager.IsTutorialSequence()) {
				TutorialManager.NextTutorialSequence(true);
				// An empty name makes the non-casino branch skip ChangeSequence and leaves the
				// scene change to TutorialManager.
				nextScene = string.Empty;
			}
		}
		// Fades the BGM before the scene changes, but only when the battle started its music.
		if(_bBGMLoad) {
			SoundManager.GetBgmPlayer().FadeOut(0.3f);
		}
		// A time-attack win always goes to CasinoRoot, where the roulette runs first. The scene
		// chosen above is stored in SeqCasino.NextSceneName for afterwards.
		if(isBattleTimeAttack && isWin) {
			QuestDigest digestQuest = DataManager.quest.findDigest(DataManager.casino.getResultQuestID());
			SeqCasino.NextSceneName = nextScene;
			SeqCasino.CasinoScene = "Roulette";
			SeqCasino.CurrentQuest = digestQuest;
			SeqCasino.HitRewardIdx = DataManager.casino.getResultHitIndex();
			SeqCasino.RouletteType = DataManager.casino.getResultRouletteType();
			SeqCasino.RoulettePayOut = DataManager.casino.getCasinoPayOut();
			SeqCasino.ValueUpRate = DataManager.casino.getValueUpRate();

			// Roulette type 1 rewrites the gold rewards, 2 the silver and 3 the copper. Each
			// reward entry takes the payout at its own index, and entries past the end of the
			// payout array get 0. For example, payout {5,3} against three gold rewards gives 5, 3
			// and 0.
			int[] casinoPayOut = DataManager.casino.getCasinoPayOut();
			if(DataManager.casino.getResultRouletteType() == 1) {
				if(casinoPayOut != null && digestQuest.casino_reward != null && digestQuest.casino_reward.gold != null) {
					for(int idx=0;idx<digestQuest.casino_reward.gold.Length;idx++){
						if(idx < casinoPayOut.Length){
							digestQuest.casino_reward.gold[idx].pay_out = casinoPayOut[idx];
						}else{
							digestQuest.casino_reward.gold[idx].pay_out = 0;
						}
					}
					// Also copies the whole payout array into the current quest record, when that
					// record already has a casino_pay_out object.
					if(DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out != null) {
						DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out.gold = casinoPayOut;
					}
				}
			}
			else if(DataManager.casino.getResultRouletteType() == 2) {
				if(casinoPayOut != null && digestQuest.casino_reward != null && digestQuest.casino_reward.silver != null) {
					for(int idx=0;idx<digestQuest.casino_reward.silver.Length;idx++){
						if(idx < casinoPayOut.Length){
							digestQuest.casino_reward.silver[idx].pay_out = casinoPayOut[idx];
						}else{
							digestQuest.casino_reward.silver[idx].pay_out = 0;
						}
					}
					if(DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out != null) {
						DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out.silver = casinoPayOut;
					}
				}
			}
			else if(DataManager.casino.getResultRouletteType() == 3) {
				if(casinoPayOut != null && digestQuest.casino_reward != null && digestQuest.casino_reward.copper != null) {
					for(int idx=0;idx<digestQuest.casino_reward.copper.Length;idx++){
						if(idx < casinoPayOut.Length){
							digestQuest.casino_reward.copper[idx].pay_out = casinoPayOut[idx];
						}else{
							digestQuest.casino_reward.copper[idx].pay_out = 0;
						}
					}
					if(DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out != null) {
						DataManager.quest.findCurrent(DataManager.casino.getResultQuestID()).casino_pay_out.copper = casinoPayOut;
					}
				}
			}
			
			// Overrides nextScene after it has been saved in SeqCasino, so the casino scene can
			// continue to the original target later.
			nextScene = "CasinoRoot";
			SequenceManager.ChangeSequence(nextScene, TransitionType.FadeWait);
		} else  if (nextScene.Length > 0) {
			SequenceManager.ChangeSequence(nextScene);
		}

		if(_DataManager_battle != null && _DataManager_battle.earning != null) {
			// Drops the character part of the earnings once the destination has been chosen.
			_DataManager_battle.earning.chara = null;
		}

		// NextScene has no FixedUpdate handler, so the manager stays idle until the scene unloads.
		_battleSeq = eBattleSeq.NextScene;
	}

	//------------------------------------------------------------------------
	void UpdateInit()
	{
		// The player manager creates the request list and the enemy manager appends its own
		// requests to it. UpdateLoading then waits on AssetBundleManager until every request has
		// finished.
		List<CharacterFactory.cLoadRequestData> requestList = _playerManager.RequestAssetBundle();
		_enemyManager.RequestAssetBundle(requestList);

		// キャラクター顔画像読み込み
		_interfaceManager.GetCharaTexManager().LoadBattleCharaTexture();

		_groundManager.RequestAssetBundle();

		SequenceManager.ShowProgressIcon(true);
		// tips表示
		_interfaceManager.ShowTips();

		// Disables input during loading. Only the fourth flag stays true, the same pattern used at
		// battle end.
		_interfaceManager.EnableInput(false, false, false, true);

		// Sets the BattleReady delay in advance. The countdown starts only after loading has
		// finished.
		_counter = 3.0f;
		_battleSeq = eBattleSeq.Loading;

		// bgm設定
		_bgmTable = Constants._battleBGMDefault;
		// There is no break, so if several entries share the ID, the last match in _battleBGMList
		// wins.
		foreach (sBattleBGM bgmTable in Constants._battleBGMList) {
			if ( bgmTable._bgmID == (int)_DataManager_battle.bgm) {
				_bgmTable = bgmTable;
			}
		}

		_bBGMLoad = false;
		// Samples the volume once. Raising it during the battle does not start the music, because
		// _bBGMLoad is not recomputed.
		float vol = SoundManager.GetBgmPlayer().GetUserBGMVolume();
		if ( vol > 0.0f) {
			_bBGMLoad = true;
		}

		// ロード回数が0の状態から始める
		int requestNum = AssetBundleManager.Get().GetLoadRequestNum();

		_bNPCBattle = false;
		_bCanContinue.Value = 1;
		_bBattleTimeAttack = false;
		_BattleTime_Gold = -1;
		_BattleTime_Silver = -1;
		_TimeAttackBestTime = 0;

		// Without a last played quest, the defaults set just above stay in force: continue
		// allowed, no time attack, no NPC battle, and medal times of -1.
		if(DataManager.quest.lastPlayedQuest != null) {
			int questID = DataManager.quest.lastPlayedQuest.quest_id;
			QuestDigest digestQuest = DataManager.quest.findDigest(questID);
			_bNPCBattle = DataManager.quest.IsExistFixedHelper(questID);
			if(digestQuest != null) {
				// disable_continue true maps to 0, meaning continuing is forbidden.
				_bCanContinue.Value = (digestQuest.disable_continue? 0: 1);

				_bBattleTimeAttack = digestQuest.is_casino;

				CasinoRewardData casinoData = digestQuest.casino_reward;
				_BattleCasinoRewardData = casinoData;
				if(casinoData != null) {
					_BattleTime_Gold = casinoData.gold_time;
					_BattleTime_Silver = casinoData.silver_time;
				}

				// The best time is looked up only for time-attack quests. It stays 0 if the
				// current quest entry is missing.
				if(_bBattleTimeAttack) {
					QuestCurrent currentQuest = DataManager.quest.findCurrent(questID);
					if(currentQuest != null) {
						_TimeAttackBestTime = currentQuest.time_record;
					}
				}
			}
		}
	}

	//------------------------------------------------------------------------
	void UpdateLoading()
	{
		// チュートリアルの終了を待つ
		int requestNum = AssetBundleManager.Get().GetLoadRequestNum();
		// Leaves loading only when no asset bundle request is pending and the tutorial, if any,
		// has finished its own loading. Until then the state stays Loading.
		if (requestNum <= 0) {
			if (_tutorial == null || !_tutorial.IsLoading()) {
				// 通常ロード終了
				_battleSeq = eBattleSeq.BattleReadyWait;

				_battleSeq = eBattleSeq.BattleReady;
			}
		}

		// Counts every Loading step in c and frees memory on each fifteenth one, for example on
		// steps 15, 30 and 45.
		if(++c % 15 == 0) //15F毎にロード中はメモリ解放
		{
			AppInit.CleanupMemory();
		}
	}
	/// <summary>
	/// Step counter for the memory cleanup in UpdateLoading. It is never reset.
	/// </summary>
	int c;

	//------------------------------------------------------------------------
	void UpdateBattleReady()
	{
		// Counts down the 3 s set in UpdateInit. At a fixed step of 0.02 s, this takes 150 steps.
		_counter -= GetDeltaTime();

		if ( _counter <= 0.0f) {
			// The tips are hidden here, and UpdateBattleWait waits for IsHideTips, so the fight
			// starts only once the tips are gone.
			_battleSeq = eBattleSeq.BattleWait;
			SequenceManager.ShowProgressIcon(false);

			// tips非表示
			_interfaceManager.HideTips();

			// 高速化ボタン初期設定
			_interfaceManager.GetBattleGUI().SetFastBattle();
			// マスも動かす
			_groundManager.Initialize();

			UpdateBGM();

			AppInit.CleanupMemory();
		}
	}

	//------------------------------------------------------------------------
	void UpdateBattleWait()
	{
		// Waits until the tips panel reports itself hidden before creating the fighters.
		if (_interfaceManager.IsHideTips()) {
			_bLoseDialog = false;

			if(_DataManager_battle.getBattleMode() == BattleMode.RaidBoss &&
				DataManager.gameinfo != null && DataManager.gameinfo.raid != null)
			{
				// In raid mode the raid-wide setting replaces the per-quest continue flag read in
				// UpdateInit.
				_bCanContinue.Value = DataManager.gameinfo.raid.disable_continue? 0: 1;
			}

			_battleSeq = eBattleSeq.Battle;

			// 初回生成
			_playerManager.GenerateParty(false);
			// Must follow GenerateParty, because it reads the player list that GenerateParty
			// fills. Its counters are only ever increased and are never reset in this class.
			Mission_CountJobWeapon();
			_enemyManager.StartGenerate();

			_interfaceManager.EnableInput(true, true, true, true);
		}
	}

	//------------------------------------------------------------------------
	void UpdateBattle()
	{
		// Time and music advance first, so the IsTimeUp check below sees this step's reduced
		// limit.
		UpdateTime();

		UpdateBGM();

		// ボスラインを有効に
		_bossLine = -1.0f;
		_bossLineDistance = -1.0f;

		bool bRaidBoss = (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss);

		bool killedBigBoss = false;

		bool isNearBossLine = false;
		bool isAllMemberRunAway = false;

		bool bIsTimeUp = false;

		// Counts players flagged _isActive without checking IsAlive, so the party counts as gone
		// only when no member is active.
		bool nopmember = (GetMemberCount(eCharaType.PLAYER, true, false, false, false) <= 0);

		int nEnemyOnField = 0;
		// Null entries are skipped. Dead enemies still reach the raid-boss check, because the
		// boss's hp is tested whether or not its state is Dead.
		foreach (CharaBehavior chr in _aChara_Enemy) {
			if (chr == null) {
				continue;
			}

			// 大型ボスの判定
			if (chr._state != eCharaState.Dead) {
				if (chr._param.isBigBossType()) {
					// The boss line is the rightmost point 1.5 body radii ahead of any living big
					// boss. A boss at x 5 with statusBodyRadius 2 gives a distance of 3 and a line
					// at 8. The largest value across all bosses is kept.
					float checkDist = 1.5f * chr._param.statusBodyRadius;
					float checkPosition = chr._transform.position.x + checkDist;

					if (_bossLine < checkPosition) {
						_bossLineDistance = checkDist;
						_bossLine = checkPosition;
					}
				}

				// マップ外に出た場合、全滅扱い
				if (GroundManager.isEnemyOutbound(chr._transform.position)) {
					// One living enemy leaving the map is enough to treat the fight as lost.
					isAllMemberRunAway = true;
				}
			}

			if (bRaidBoss) {
				if (chr._param.isRaidBoss) {
					if (chr._param.hp <= 0) {
						// In raid mode the fight is decided by the raid boss's hp reaching 0, not
						// by the field being empty.
						killedBigBoss = true; // 大型ボスが死亡
					}
				}
			}

			// 生きていれば残りをカウントアップ
			if (chr.IsAlive() && chr._isActive) {
				// Only active, living enemies count as still on the field.
				nEnemyOnField++;
			}
		}

		if (bRaidBoss) {
			// 大型ボスが死亡しているかどうか確認
			if (killedBigBoss) {
				// 敵を全滅させた
				isNearBossLine = true;
			}
			bIsTimeUp = IsTimeUp();
		} else {
			// 敵キャラがいなくなったので戦闘終了
			isNearBossLine = (nEnemyOnField == 0) && _enemyManager.IsEnemyEmpty();
		}

		// Checked before victory, so a step in which the party and the enemies vanish together
		// ends as a loss.
		if (nopmember || isAllMemberRunAway) {
			// 残りキャラがいなくなる= 全滅

			// 敗北時にバトルスキル効果音の再生を終了させる
			BattleEffectManager.Get().clearEffectRef();

			_interfaceManager.EnableInput(false, false, false, true);

			_battleSeq = eBattleSeq.ResultLose;

			_Mission_es.Value	= 0;
			
			AppInit.CleanupMemory();

			// item[3] and soulStone are passed to the lose panel as it opens. Continuing is
			// offered there only when _bCanContinue is 1.
			int medal = DataManager.user.player.item[3];
			int stone = DataManager.user.player.soulStone;

			_bLoseDialog = true;

			
			bool bCanContinue = (_bCanContinue.Value == 0)? false: true;
			_resultLose = _interfaceManager.GetBattleGUI().SetPanelResultLose( isAllMemberRunAway, medal, stone, bRaidBoss,_fContinueAddLimitTime, bCanContinue);
		} else if (isNearBossLine) {

			// 勝利（成功）時にバトルスキル効果音の再生を終了させる
			BattleEffectManager.Get().clearEffectRef();
			
			// Drops the enemy asset bundles, since no more enemies will be spawned after a win.
			_enemyManager.releaseAssetBundle();

			// 操作できなくする
			_interfaceManager.EnableInput(false, false, false, true);

			_battleSeq = eBattleSeq.WinWait;
			// es is reset and then recounted as the number of living party members whose
			// isSPHelper flag is set.
			_Mission_es.Value = 0;

			AppInit.CleanupMemory();

			// WinWait gives up waiting after 15 s, even if enemies remain or the treasure effect
			// has not finished.
			_counter = 15.0f;

			List <CharaBehavior> playerList = GetAllCharaList(eCharaType.PLAYER);
			if ( playerList != null) {
				playerList.ForEach(delegate(CharaBehavior cb) {
					if ( cb == null) {
						return;
					}
					if ( !cb.IsAlive()) {
						return;
					}
					if ( cb._param.isSPHelper ) {
						_Mission_es.Value++;
					}
					return;
				});
			}

			// Boss battles end with a camera shake and a white fade at normal speed, so the finish
			// effect is not played sped up.
			if (_enemyManager.IsBossMode()) {
				CameraManager.Get().SetShake(1.0f, 0.4f);
				SetBattleSpeed(1.0f);
				GameObject		obj = GameObject.Instantiate(Resources.Load("2D/Prefab/FadeObject")) as GameObject;
				FadeObject		cfo = obj.GetComponent<FadeObject>();
				cfo.SetParent(_interfaceManager._panelBattleGUI._parentResult, -10.0f);
				cfo.FadeStart(1.0f, Color.white, new Color(1,1,1,0), true);

				SoundManager.GetSePlayer().PlaySE("SE_BATTLE_FINISH");
			}
		} else if(bIsTimeUp) {

			// 勝利（失敗）時にバトルスキル効果音の再生を終了させる
			BattleEffectManager.Get().clearEffectRef();

			// A time-up is treated like a win for cleanup. Enemies run away, and the result is
			// reported as TIMEUP after the 3 s counter.
			_enemyManager.releaseAssetBundle();

			// 操作できなくする
			_interfaceManager.EnableInput(false, false, false, true);

			// 逃げさせる
			_enemyManager.ExecRunAway();

			_counter = 3.0f;

			// Reports the wave reached, one-based, for the result request.
			DataManager.battle._BattleWave.Value = _enemyManager.GetCurrentWave()+1;

			GameObject cmndialog = NGUITools.AddChild(_interfaceManager._panelBattleGUI._parentResult, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			cmndialog.transform.localPosition = new Vector3(0.0f, 0.0f, -600.0f);
			_cmnDialog = cmndialog.GetComponent<PanelCommonDialog>();
			// The dialog's callback does nothing. UpdateResultTimeUp dismisses the dialog itself
			// after the countdown.
			_cmnDialog.SetCommonDialog(delegate(bool result) { /* 何もしない */ },PanelCommonDialog.TitleType.CommonBase,"TimeUp", Localization.instance.Get("ID_UI_TIME_OVER"),false, false);

			_battleSeq = eBattleSeq.ResultTimeUp; // 左側のメニュー表示状態などにするためのシーケンス
			_Mission_es.Value = 0;
		}

		// Runs once, on the step when any branch above leaves Battle, because the next step
		// dispatches to a different handler. Wave-dead enemies are destroyed, the player wave-dead
		// list is cleared, and fixed statuses are reset for every player, active or not.
		if (_battleSeq != eBattleSeq.Battle) {
			// バトル終了までに解除しておく
			if (isBattleTimeAttack) {
				_interfaceManager.hideTimeCounter();
			}

			// ウェーブで死亡した敵キャラを消去
			deleteAllWaveDeadEnemy();

			// ウェーブで死亡した味方キャラを消去
			deleteAllWaveDeadPlayer();

			_enemyManager.EnemyWarningDelete();

			_interfaceManager._dragMarker.resetMarker();

			// 状態固定解除
			List<CharaBehavior> playerlist = GetMemberList(eCharaType.PLAYER, false, false, false, false);
			playerlist.ForEach(delegate(CharaBehavior cb) {
				if (cb != null) {
					cb._charaStatus.ResetStatus();
				}
			});
			
			AppInit.CleanupMemory();
		}
	}

	//------------------------------------------------------------------------
	void UpdateWinWait()
	{
		// Waits for the last enemy and the treasure effect. The 15 s counter forces the report if
		// either takes longer.
		_counter -= GetDeltaTime();

		bool ene = (GetMemberCount(eCharaType.ENEMY, true, false, false, false) <= 0);

		// マップを動かす
		bool mapStop = _interfaceManager.GetBattleGUI().IsEndTreasureEffect();

		if ((ene && mapStop) || _counter <= 0.0f) {
			_battleSeq = eBattleSeq.ReportWait;
			SeqReward.ClearNewCardList();
			// tryCount keeps the smallest continues-plus-one seen, with 0 meaning unset. A stored
			// 3 and no continues this time becomes 1, while a stored 1 stays 1.
			int missionCc = GetContinueCount() + 1;
			if (DataManager.battle.tryCount == 0 || DataManager.battle.tryCount > missionCc) {
				DataManager.battle.tryCount = missionCc;
			}

			DataManager.battle.waveMax = _enemyManager.GetMaxWave();
			DataManager.battle._BattleWave.Value = _enemyManager.GetCurrentWave() + 1;

			SequenceManager.ShowProgressIcon(true);

			// The mission string and the integer play time are captured before the request. The
			// state is ReportWait, so FixedUpdate does nothing until the callback runs.
			string missionBattle = makeMissionBattle();
			int barttlePlayTime = getIntPlayTime(BattlePlayTime);
			DataManager.accessor.battleResult(delegate(DP_RESULT result, daBattleEarning earning) {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				// Unity's overloaded equality makes a destroyed component compare equal to null.
				// The callback stops here instead of touching a manager whose scene has already
				// been unloaded.
				if (this == null) {
					// HACK: シーン遷移中にリザルトが返ってくるケースはここで止める
                    return;
				}

				// A failed report shows the error dialog, whose OK button leaves through
				// NextScene(false).
				if (result != DP_RESULT.OK) {
					ShowBattleErrorDialog(result);
					_interfaceManager.GetBattleGUI().BatleDisableGUI();
				} else {
					_resultWin = _interfaceManager.GetBattleGUI().SetPanelResultWin(earning, false);
					if(_bBGMLoad) {
						SoundManager.GetBgmPlayer().PlayIntroLoop("BGM_WIN_INTRO", "BGM_WIN_LOOP");
					}

					_battleSeq = eBattleSeq.ResultWin;
					_playerManager.ExecResult();

					// 右側UI非表示
					_interfaceManager.GetBattleGUI().SetHide();

					// 移動マスの強制非表示
					_groundManager.DispGridLine(false);
					_groundManager.DispEndLine(false);
				}
			}, BattleResult.WIN, string.Format("{0:f2}", _enemyManager.GetLossTimeAverage()), (_playerManager.GetDeadNum() == 0), _playerManager.skillFinish, missionBattle, barttlePlayTime);
		}
	}

	//------------------------------------------------------------------------
	void UpdateResultWin()
	{
		// When the win panel finishes, time-attack battles go to the casino result, with play and
		// best times in hundredths and the music lowered to 0.4. Other battles leave at once.
		if ( _resultWin != null) {
			if (_resultWin.IsDone()) {
				if(isBattleTimeAttack) {
					Destroy(_resultWin.gameObject);
					_resultWin = null;
					int playTime = getIntPlayTime(BattlePlayTime);
					int bestTime = _TimeAttackBestTime;
					_battleSeq = eBattleSeq.ResultCasino;
					_resultCasino = _interfaceManager.GetBattleGUI().SetPanelResultCasino(_BattleCasinoRewardData, playTime, bestTime);

					BgmPlayer bgmPlayer = SoundManager.GetBgmPlayer();
					bgmPlayer.SetVolume(0.4f);
				} else {
					NextScene(true);
				}
			}
		}
	}

	//------------------------------------------------------------------------
	void UpdateResultLose()
	{
		// Continuing clears walls and bombs, returns to Battle, counts the continue and revives
		// both sides. Giving up sends the LOSE report instead.
		if ( _resultLose.IsContinue()) {
			Destroy((_resultLose).gameObject);
			forceClearWall();
			PanelCharaInfo	orChr = _interfaceManager.GetCharaInfo();
			if ( orChr != null ){
				orChr.DismissPanel();
			}
			_resultLose = null;
			_battleSeq = eBattleSeq.Battle;
			IncContinueCount();
			_playerManager.ContinueParty();
			_enemyManager.ContinueEnemy();
			_interfaceManager.EnableInput(true, true, true, true);
			_interfaceManager.GetBattleGUI().SetFastBattle();

			bool bRaidBoss = (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss);
			// A raid continue adds the configured time and starts the 0.7 s count-up that
			// UpdateTime uses to animate it into the display.
			if (bRaidBoss && _fContinueAddLimitTime > 0.0f) {
				_fTimeCountupTimer = 0.7f;
				_fTimeCountupTimerMAX = _fTimeCountupTimer;
				_limitTime += _fContinueAddLimitTime;
			}
		} else if ( _resultLose.IsGiveUp()) {
			RequestGiveUp();
		}
	}

	//------------------------------------------------------------------------
	void UpdateResultTimeUp()
	{
		// After 3 s the time-up dialog closes and the result is sent as TIMEUP. On success the
		// same win panel is shown, with its second argument true.
		_counter -= GetDeltaTime();
		if(_counter <= 0.0f) {
			_cmnDialog.Dismiss(true);
			_battleSeq = eBattleSeq.ReportWait;
			int barttlePlayTime = getIntPlayTime(BattlePlayTime);
			SequenceManager.ShowProgressIcon(true);

			string missionBattle = makeMissionBattle();
			DataManager.accessor.battleResult(delegate(DP_RESULT result, daBattleEarning earning) {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if (this == null) {
					// HACK: シーン遷移中にリザルトが返ってくるケースはここで止める
					return;
				}

				if (result != DP_RESULT.OK) {
				ShowBattleErrorDialog(result);
				_interfaceManager.GetBattleGUI().BatleDisableGUI();
				}else {
				_resultWin = _interfaceManager.GetBattleGUI().SetPanelResultWin(earning, true);
				_battleSeq = eBattleSeq.ResultWin;

				// 右側UI非表示
				_interfaceManager.GetBattleGUI().SetHide();

				// 移動マスの強制非表示
				_groundManager.DispGridLine(false);
				_groundManager.DispEndLine(false);

				_playerManager.ExecResult();
				}
			}, BattleResult.TIMEUP, missionBattle, barttlePlayTime);
		}
	}

	//------------------------------------------------------------------------
	void UpdateResultCasino()
	{
		if ( _resultCasino != null) {
			if(_resultCasino.IsDone()){
				Destroy(_resultCasino.gameObject);
				_resultCasino = null;
				NextScene(true);
			}
		}
	}

	//------------------------------------------------------------------------
	void UpdateTime()
	{
		// バトル時間更新

		float delta = GetDeltaTime();
		// Battle time always advances. Play time and the raid limit pause during wave bonuses and
		// before the first wave, which is current wave below 0.
		_battleTime += delta;

		float oldTime = BattlePlayTime;

		float prevTime = BattlePlayTime;
		if (!_enemyManager.IsWaveBonus() && _enemyManager.GetCurrentWave() >= 0) {
			BattlePlayTime += delta;
		}

		if (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss) {
			float prevLimitTime = _limitTime; // UIの見た目調整のために行う
			if (!_enemyManager.IsWaveBonus() && _enemyManager.GetCurrentWave() >= 0) {
				_limitTime -= delta;
			}

			float _addTimeForTimeUp = 0.0f; // 時間切れチェック用に、見た目には色を変えて残り時間に合流させる追加時間
			// During the count-up the display subtracts a shrinking share of the added time. With
			// 30 s added and 0.35 s of 0.7 s left, the ratio is 0.5, so the display shows the
			// limit minus 15 s, rising to the full limit as the timer runs out.
			if (_fTimeCountupTimer > 0.0f) {
				_fTimeCountupTimer -= delta;
				if (_fTimeCountupTimer > 0.0f) { // バグ回避
					float _a = _fTimeCountupTimer / _fTimeCountupTimerMAX;
					_addTimeForTimeUp = _fContinueAddLimitTime * _a;
				} else {
					_fTimeCountupTimer = -1.0f; // バグ回避
					_fTimeCountupTimerMAX = -1.0f; // バグ回避
				}
			}

			float _viewLimitTime = _limitTime - _addTimeForTimeUp; // テキスト表示用時間
			_interfaceManager.SetTimeCounter(_viewLimitTime, prevLimitTime);
		} else if(isBattleTimeAttack) {
			// The medal frame is chosen from the previous step's time in hundredths. At gold 3000
			// and silver 4500, a time of 3001 turns the frame silver. The sound plays only when
			// setBaseType returns true.
			int newIntTime = getIntPlayTime(BattlePlayTime);
			int oldIntTime = getIntPlayTime(prevTime);

			int goldTime = _BattleTime_Gold;
			int silverTime = _BattleTime_Silver;

			_interfaceManager.SetTimeCounterCasino(oldIntTime, newIntTime, goldTime, silverTime);

			// Both thresholds must be positive. Otherwise the quest has no medal times and the
			// frame is kNONE.
			if(goldTime > 0 && silverTime > 0){
				if(oldIntTime <= goldTime){
					_interfaceManager.setBaseType(InterfaceManager.BaseType.kGOLD);
				}else if(oldIntTime <= silverTime){
					bool bChange = _interfaceManager.setBaseType(InterfaceManager.BaseType.kSILVER);
					if(bChange) {
						SoundManager.GetSePlayer().PlaySE("SE_csn_c1_2");
					}
				}else{
					bool bChange = _interfaceManager.setBaseType(InterfaceManager.BaseType.kBRONZE);
					if(bChange) {
						SoundManager.GetSePlayer().PlaySE("SE_csn_c2_2");
					}
				}
			}else{
				_interfaceManager.setBaseType(InterfaceManager.BaseType.kNONE);
			}
		}
	}

	//------------------------------------------------------------------------
	void UpdateBGM()
	{
		// The track set depends on mode: time attack first, then raid, then boss mode or main. The
		// loop name decides whether music has to restart.
		if (!_bBGMLoad) {
			return;
		}

		float spd = 1.0f;
		BgmPlayer	bgmPlayer = SoundManager.GetBgmPlayer();

		string bgmIntroName = null;
		string bgmLoopName = null;

		if(isBattleTimeAttack) {
			bgmIntroName = _bgmTable._TAIntro;
			bgmLoopName = _bgmTable._TALoop;
		} else if (_DataManager_battle.getBattleMode() == BattleMode.RaidBoss) {
			bgmIntroName = _bgmTable._raidIntro;
			bgmLoopName = _bgmTable._raidLoop;
		} else {
			if (_enemyManager.IsBossMode()) {
				bgmIntroName = _bgmTable._bossIntro;
				bgmLoopName = _bgmTable._bossLoop;
			} else {
				bgmIntroName = _bgmTable._mainIntro;
				bgmLoopName = _bgmTable._mainLoop;
			}
		}

		if (bgmLoopName != null) {
			// Restarts only when the playing track is not the wanted loop, which avoids restarting
			// the music every step. The intro is used when one is defined.
			if (bgmPlayer.GetPlayName() != bgmLoopName) {
				// 曲を変えるときは、2Dのフィールドと通常敵、3Dのフィールドと大型敵でチェックしているので、一緒に管理する！
				if (bgmIntroName == null) {
					bgmPlayer.Play(bgmLoopName, 1.0f, true, spd);
				} else {
					bgmPlayer.PlayIntroLoop(bgmIntroName, bgmLoopName, 1.0f, spd);
				}
			} else {
				// spd is always 1 here, so this only resets a track left playing at another speed.
				if (Mathf.Abs(bgmPlayer.GetPlaySpeed() - spd) >= float.Epsilon) {
					bgmPlayer.changeSpeed(spd);
				}
			}
		}
	}

	//------------------------------------------------------------------------
	public void addCharaBehavior(CharaBehavior chr, bool bActive)
	{
		// Duplicate adds are ignored, so registering a character twice is harmless. A type other
		// than PLAYER or ENEMY goes only into _aChara.
		if (!_aChara.Contains(chr)) {
			_aChara.Add(chr);
		}

		if (chr._type == eCharaType.PLAYER) {
			if (!_aChara_Player.Contains(chr)) {
				_aChara_Player.Add(chr);
			}
		} else if (chr._type == eCharaType.ENEMY) {
			// 主人公身代わり以外はこちらへ
			if (!_aChara_Enemy.Contains(chr)) {
				_aChara_Enemy.Add(chr);
			}

		}
		// OnAdd runs before SetActive, so the character is already in the lists when its
		// activation state changes.
		chr.OnAdd();

		chr.SetActive(bActive);
	}


	//------------------------------------------------------------------------
	public void deleteCharaBehavior(CharaBehavior chr, bool forceDelete)
	{
		// A forced delete destroys the GameObject right away. No replacement player is promoted,
		// and nothing goes into the wave-dead lists.
		if (forceDelete) {
			// 追加時のように、非表示などをする必要がないので、
			//	ここでは、削除処理と、キャラ削除を行います
			chr.OnDelete();
			_aChara.Remove(chr);
			if (chr._type == eCharaType.ENEMY) {
				_aChara_Enemy.Remove(chr);
			} else if (chr._type == eCharaType.PLAYER) {
				_aChara_Player.Remove(chr);
			}
			Destroy(chr.gameObject);
		} else {
			// Without force, enemies leave the live lists but their objects are kept in
			// _aChara_EnemyWaveDead until the battle ends.
			chr.OnDelete();
			if (chr._type == eCharaType.ENEMY) {
				_aChara.Remove(chr);
				_aChara_Enemy.Remove(chr);
				if (!_aChara_EnemyWaveDead.Contains(chr)) {
					_aChara_EnemyWaveDead.Add(chr);
				}

				chr.SetActive(false);
			} else if (chr._type == eCharaType.PLAYER) {
				chr.SetActive(false);

				// Promotes the first alive but inactive party member into play. It appears at grid
				// (6,0) and walks to (5,1), then PartyAbilityCheck runs again for the changed
				// party.
				List<CharaBehavior> playerList = GetMemberList(eCharaType.PLAYER, false, false, true, false);
				foreach (CharaBehavior cb in playerList) {
					if (cb._isActive == false) {
						cb.SetActive(true);
						cb.SetState(eCharaState.Walk);
						cb._transform.position = GroundManager.GetPos(6, 0);
						cb._isMoveReq = true;
						cb._moveTarget = GroundManager.GetPos(5, 1);
						break;
					}
				}
				_playerManager.PartyAbilityCheck();

				if (_aChara_PlayerWaveDead.Contains(chr) == false) {
					_aChara_PlayerWaveDead.Add(chr);
				}
			}
		}
	}


	//------------------------------------------------------------------------
	public eBattleSeq GetBattleSequence()
	{
		return _battleSeq;
	}


	//------------------------------------------------------------------------
	private void ShowBattleCancelDialog()
	{
		// Creates the give-up confirmation dialog. Any answer leaves the battle through
		// NextScene(false) and plays the touch sound.
		GameObject cmndialog = NGUITools.AddChild(_interfaceManager._panelBattleGUI._parentResult, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		cmndialog.transform.localPosition = new Vector3(0.0f, 0.0f, -600.0f);
		_cmnDialog = cmndialog.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog(delegate(bool resultTmp){
			DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
			if ( this == null ) {
				return;
			}

			NextScene(false);

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			return;
		}, PanelCommonDialog.TitleType.TextOnly, Localization.instance.Get("ID_MSG_GIVE_UP_BATTLE"), Localization.instance.Get("ID_MSG_STRONG_PARTY_ARCANA"), true, false);
	}
	//------------------------------------------------------------------------
	private void ShowBattleErrorDialog(DP_RESULT result)
	{
		// The error code is the numeric DP_RESULT. An already-used battle gets an extra message,
		// and OK leaves through NextScene(false).
		int errorCode = (int)result;
		string addMsg = Localization.instance.Get("ID_MSG_UNABLE_RESULT_BATTLE");
		if ( result == DP_RESULT.ERR_BATTLE_ALREADY_USED_DATA ) {
			addMsg += Localization.instance.Get("ID_MSG_BATTLE_ALREADY_FINISHED");
		}
		SequenceManager.SetErrorWindow(delegate(bool res) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) {
				return;
			}

			NextScene(false);

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}, Localization.instance.Get("ID_MSG_NETWORK_ERROR") + addMsg + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), new string[] { errorCode.ToString() }), Localization.instance.Get("ID_UI_OK"));
	}

	//------------------------------------------------------------------------
	public void RequestGiveUp()
	{
		// Moves to ReportWait at once, so no further battle steps run while the LOSE report is
		// pending.
		_battleSeq = eBattleSeq.ReportWait;
		if(_bBGMLoad) {
			SoundManager.GetBgmPlayer().FadeOut(0.3f);
		}

		// 途中終了時は、今のウェーブ数を送る
		int missionWm = _enemyManager.GetCurrentWave();
		// On give-up the wave maximum only grows to the current wave, and tryCount is reset to 0.
		if ( DataManager.battle.waveMax < missionWm ) {
			DataManager.battle.waveMax = missionWm;
		}
		DataManager.battle.tryCount = 0;
		DataManager.battle._BattleWave.Value = _enemyManager.GetCurrentWave()+1;

		int barttlePlayTime = getIntPlayTime( BattlePlayTime );

		SequenceManager.ShowProgressIcon(true);

		string missionBattle = makeMissionBattle();
		DataManager.accessor.battleResult(delegate(DP_RESULT result, daBattleEarning earning) {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) {
				// HACK: シーン遷移中にリザルトが返ってくるケースはここで止める
				return;
			}

			if (result != DP_RESULT.OK) {
				ShowBattleErrorDialog(result);
			} else {
				// A loss with continuing forbidden, after the lose panel has been shown, leaves
				// without the confirmation dialog. Every other give-up shows it.
				if ( _bCanContinue.Value == 0  &&
					_bLoseDialog) {
					// コンティニューリタイアはダイアログスルー
					NextScene(false);
				} else {
					ShowBattleCancelDialog();
				}
			}
		}, BattleResult.LOSE, missionBattle, barttlePlayTime);
	}

	//------------------------------------------------------------------------
	public CharaBehavior FindCharaByName(string name)
	{
		// Linear search over all registered characters. It returns the first GameObject name
		// match, or null.
		foreach (CharaBehavior chr in _aChara) {
			if (chr.name == name) {
				return chr;
			}
		}
		return null;
	}

	//------------------------------------------------------------------------
	public CharaBehavior FindChara(int charaID)
	{
		foreach (CharaBehavior chr in _aChara) {
			// Returns the first character with the given cid. Other characters sharing that cid
			// are never returned.
			if (chr._param.cid == charaID) {
				return chr;
			}
		}
		return null;
	}

	//------------------------------------------------------------------------
	public CharaBehavior FindEnemy(int idx)
	{
		foreach (CharaBehavior chr in _aChara_Enemy) {
			// Searches only the enemy list and matches on _index.
			if ((chr._index == idx) && (chr._type == eCharaType.ENEMY)) {
				return chr;
			}
		}
		return null;
	}
	//------------------------------------------------------------------------
	public CharaBehavior FindHelper()
	{
		// Returns the first player marked isHelper, or null when the party has none.
		foreach (CharaBehavior chr in _aChara_Player) {
			if( chr._param.isHelper ) {
				return chr;
			}
		}
		return null;
	}


	//------------------------------------------------------------------------
	/**
	 * 指定した範囲内にいる生存しているキャラクターを調べて返す 
	 */
	public List<chUtils.Pair<CharaBehavior, float>> FindNear(CharaBehavior src, eCharaType charaType, float fLength)
	{
		// Results pair each character with its distance from src and come back sorted by
		// CompareFindListInstance. An empty list means nothing was in range.
		List < chUtils.Pair<CharaBehavior,float> > list = new List< chUtils.Pair<CharaBehavior,float> >(8);
		List<CharaBehavior> aChara = GetAllCharaList(charaType);
		foreach (CharaBehavior chr in aChara) {
			if ( chr == null) {
				continue;
			}

			// 自分なら調べない
			if (chr == src) {
				continue;
			}

			// 非活性なら調べない
			if ( !chr._isActive) {
				continue;
			}

			// 生きてないなら調べない
			if ( !chr.IsAlive()) {
				continue;
			}

			// 落下中なら調べない
			if (chr.isParachuting()) {
				continue;
			}

			// キャラが重なっていての負け処理は、本来 _param.bodyRadius * _param.statusBodyRadius * 2 で計算するべきなのですが、
			// 現状は、 _param.bodyRadius * _param.statusBodyRadius を距離計算で利用していますので、
			// そちらに合わせています。
			Vector3 aa = chr._transform.position - src._transform.position;
			float	len = aa.magnitude;

			// 範囲内かどうか(モンスターのサイズで当りを広げるためにsatusで出した大きさを乗算します)
			if (len < fLength + chr._param.bodyRadius * chr._param.statusBodyRadius) {
				list.Add(new chUtils.Pair<CharaBehavior,float>(chr, len));
			}
		}  // end of foreach

		// 距離でソート
		list.Sort(StaticCharaUtils.CompareFindListInstance);

		return list;
	}


	//------------------------------------------------------------------------
	/**
	 * 指定した範囲内にいる生存しているキャラクターを調べて返す 
	 */
	public List<chUtils.Pair<CharaBehavior, float>> FindNearPosition(CharaBehavior src, eCharaType charaType, Vector3 pos, float fLength)
	{
		List<chUtils.Pair<CharaBehavior, float>> list = new List<chUtils.Pair<CharaBehavior, float>>(8);
		List<CharaBehavior> aChara = GetAllCharaList(charaType);
		foreach (CharaBehavior chr in aChara) {
			if ( chr == null) {
				continue;
			}

			// 自分なら調べない
			if ( chr == src) {
				continue;
			}

			// 非活性なら調べない
			if ( !chr._isActive) {
				continue;
			}

			// 生きてないなら調べない
			if ( !chr.IsAlive()) {
				continue;
			}

			// 落下中なら調べない
			if (chr.isParachuting()) {
				continue;
			}

			// Distances are measured from pos instead of src. src is only used to exclude itself.
			Vector3 aa = chr._transform.position - pos;
			float len = aa.magnitude;

			// 範囲内かどうか(モンスターのサイズで当りを広げるためにsatusで出した大きさを乗算します)
			if (len < fLength + chr._param.bodyRadius * chr._param.statusBodyRadius) {
				list.Add(new chUtils.Pair<CharaBehavior, float>(chr, len));
			}
		}  // end of foreach

		// 距離でソート
		list.Sort(StaticCharaUtils.CompareFindListInstance);

		return list;
	}
	//------------------------------------------------------------------------
	public void FindLine(List<chUtils.Pair<CharaBehavior, float>> lineList, CharaBehavior src, eCharaType charaType, float fLength, bool checkRight, bool checkLeft)
	{
		// Convenience overloads that measure from src's own position. They end in the list-filling
		// version below.
		FindLine(lineList, src, charaType, src._transform.position, fLength, checkRight, checkLeft);
	}
	//------------------------------------------------------------------------
	public List<chUtils.Pair<CharaBehavior, float>> FindLine(CharaBehavior src, eCharaType charaType, float fLength, bool checkRight, bool checkLeft)
	{
		var list = FindLine(src, charaType, src._transform.position, fLength, checkRight, checkLeft);
		return list;
	}
	//------------------------------------------------------------------------

	//------------------------------------------------------------------------
	public List<chUtils.Pair<CharaBehavior, float>> FindLine(CharaBehavior src, eCharaType charaType, Vector3 pos, float fLength, bool checkRight, bool checkLeft)
	{
		var lineList = new List<chUtils.Pair<CharaBehavior, float>>(8);
		FindLine(lineList, src, charaType, pos, fLength, checkRight, checkLeft);
		return lineList;
	}

	//------------------------------------------------------------------------
	/**
	 * 指定した縦列にいる生存しているキャラクターを調べて返す 
	 */
	public void FindLine(List<chUtils.Pair<CharaBehavior, float>> lineList, CharaBehavior src, eCharaType charaType, Vector3 pos, float fLength, bool checkRight, bool checkLeft)
	{
		List<CharaBehavior> aChara = GetAllCharaList(charaType);
		// The row index of pos. Only characters in that row match, except big bosses.
		int targetYLine = GroundManager.GetGroundZ(pos.z);
		foreach (CharaBehavior chr in aChara) {
			if ( chr == null) {
				continue;
			}

			// 自分なら調べない
			if ( chr == src) {
				continue;
			}

			// 非活性なら調べない
			if ( !chr._isActive) {
				continue;
			}

			// 生きてないなら調べない
			if ( !chr.IsAlive()) {
				continue;
			}

			// 落下中なら調べない
			if (chr.isParachuting()) {
				continue;
			}

			// 縦ライン以外から攻撃はできない（アトビウス除く）
			if (chr.GroundZ() != targetYLine && ! chr._param.isBigBossType()) {
				continue;
			}

			// マップの外にいるなら調べない
			if ( !GroundManager.isInboundX(chr._transform.position)) {
				continue;
			}

			Vector3 aa = chr._transform.position - pos;

			// 左右のチェック
			if ( !checkRight && (aa.x > 0.0f)) {
				continue;
			}
			if ( !checkLeft && (aa.x < 0.0f)) {
				continue;
			}

			float len = aa.magnitude;

			// 範囲内かどうか(モンスターのサイズで当りを広げるためにsatusで出した大きさを乗算します)
			if (len < fLength) {
				// Appends to the caller's list without clearing it, so earlier entries are kept
				// and sorted together with the new ones.
				lineList.Add(new chUtils.Pair<CharaBehavior, float>(chr, len));
			}
		}  // end of foreach

		// 距離でソート
		lineList.Sort(StaticCharaUtils.CompareFindListInstance);
	}


	//------------------------------------------------------------------------
	/**
	 * 指定した縦列にいる生存しているキャラクターを調べて返す 
	 */
	public List<chUtils.Pair<CharaBehavior, float>> FindLineX(CharaBehavior src, eCharaType charaType, float fLength)
	{
		List<chUtils.Pair<CharaBehavior, float>> list = new List<chUtils.Pair<CharaBehavior, float>>(8);
		List<CharaBehavior> aChara = GetAllCharaList(charaType);
		foreach (CharaBehavior chr in aChara) {
			if ( chr == null) {
				continue;
			}

			// 自分なら調べない
			if ( chr == src) {
				continue;
			}

			// 非活性なら調べない
			if ( !chr._isActive) {
				continue;
			}

			// 生きてないなら調べない
			if ( !chr.IsAlive()) {
				continue;
			}

			// 落下中なら調べない
			if (chr.isParachuting()) {
				continue;
			}

			// 縦ライン以外から攻撃はできない
			if (chr.GroundX() != src.GroundX()) {
				continue;
			}

			// マップの外にいるなら調べない
			if ( !GroundManager.isInboundX(chr._transform.position)) {
				continue;
			}

			Vector3 aa = chr._transform.position - src._transform.position;
			float len = aa.magnitude;

			// 範囲内かどうか(モンスターのサイズで当りを広げるためにsatusで出した大きさを乗算します)
			if (len < fLength) {
				list.Add(new chUtils.Pair<CharaBehavior, float>(chr, len));
			}
		}  // end of foreach

		// 距離でソート
		list.Sort(StaticCharaUtils.CompareFindListInstance);

		return list;
	}


	//------------------------------------------------------------------------
	/**
	 * 自分とは反対のプレイヤーリストを返す 
	 */
	public List<chUtils.Pair<CharaBehavior, float>> FindMagicTarget(CharaBehavior src, eCharaType charaType)
	{
		List<chUtils.Pair<CharaBehavior, float>> frontList = new List<chUtils.Pair<CharaBehavior, float>>(8);
		List<chUtils.Pair<CharaBehavior, float>> backList = new List<chUtils.Pair<CharaBehavior, float>>(8);

		// aaaTargetDir is 1 when searching enemies and -1 otherwise. The sign test puts an enemy
		// to the right of src, or a player to the left of it, into backList.
		int aaaTargetDir = (charaType == eCharaType.ENEMY) ? 1 : -1;

		List<CharaBehavior> aChara = GetAllCharaList(charaType);
		foreach (CharaBehavior chr in aChara) {
			if ( chr == null) {
				continue;
			}

			// 自分なら調べない
			if ( chr == src) {
				continue;
			}

			// 非活性なら調べない
			if ( !chr._isActive) {
				continue;
			}

			// 生きてないなら調べない
			if ( !chr.IsAlive()) {
				continue;
			}

			// 落下中なら調べない
			if (chr.isParachuting()) {
				continue;
			}

			// 縦ライン以外から攻撃はできない
			if (chr.GroundZ() != src.GroundZ()) {
				continue;
			}

			// マップの外にいるなら調べない
			if ( !GroundManager.isInboundX(chr._transform.position)) {
				continue;
			}

			Vector3 aa = chr._transform.position - src._transform.position;
			float len = aa.magnitude;

			// 前列と後列のチェック
			if ( (src._transform.position.x - chr._transform.position.x)*aaaTargetDir < 0.0f ) {
				// 後列
				backList.Add(new chUtils.Pair<CharaBehavior, float>(chr, len));
			} else {
				// 前列
				frontList.Add(new chUtils.Pair<CharaBehavior, float>(chr, len));
			}
		}  // end of foreach

		// 距離でソート
		if ( backList.Count > 0 ) {
			// 後列を優先
			backList.Sort(StaticCharaUtils.CompareFindListInstance);
			return backList;
		} else {
			frontList.Sort(StaticCharaUtils.CompareFindListInstance);
			return frontList;
		}
	}



	//-------------------------------------------------------------
	public List<CharaBehavior> GetMemberList(eCharaType type, bool onlyActive = true, bool onlyVisible = false, bool onlyAlive = true, bool onlyInGround = false)	// the defaults give the usual active, alive list
	{
		// Returns a new list built from the stored one, so callers may change it freely.
		List<CharaBehavior> hitList = new List<CharaBehavior>(10);
		List<CharaBehavior> targetList = GetAllCharaList (type);
		foreach (CharaBehavior chr in targetList) {
			if ( chr == null) {
				continue;
			}

			if (onlyActive && !chr._isActive) {
				continue;
			}

			if (onlyAlive && !chr.IsAlive()) {
				continue;
			}

			if (onlyInGround && !GroundManager.isInbound(chr._transform.position)) {
				continue;
			}
			hitList.Add(chr);
		}

		return hitList;
	}

	//-------------------------------------------------------------
	public void GetMemberList(List<CharaBehavior> hitlist, eCharaType type, bool onlyActive, bool onlyVisible, bool onlyAlive, bool onlyInGround)
	{
		// Appends to hitlist without clearing it. The caller owns the list and its previous
		// contents.
		List<CharaBehavior> targetList = GetAllCharaList (type);
		foreach (CharaBehavior chr in targetList) {
			if ( chr == null) {
				continue;
			}

			if (onlyActive && !chr._isActive) {
				continue;
			}

			if (onlyAlive && !chr.IsAlive()) {
				continue;
			}

			if (onlyInGround && !GroundManager.isInbound(chr._transform.position)) {
				continue;
			}
			hitlist.Add(chr);
		}
	}

	//-------------------------------------------------------------
	public int GetMemberCount(eCharaType type, bool onlyActive, bool onlyVisible, bool onlyAlive, bool onlyInGround)
	{
		int hitNum = 0;
		List<CharaBehavior> targetList = GetAllCharaList(type);
		// An empty list returns 0 straight away.
		if (targetList.Count == 0) {
			return hitNum;
		}

		foreach (CharaBehavior chr in targetList) {
			if ( chr == null) {
				continue;
			}

			if( onlyActive && !chr._isActive) {
				continue;
			}

			if (onlyAlive && !chr.IsAlive()) {
				continue;
			}

			if( onlyInGround && !GroundManager.isInbound(chr._transform.position)) {
				continue;
			}

			hitNum += 1;
		}

		return hitNum;
	}

	//-------------------------------------------------------------
	public List<ELEMENT_TYPE> GetActiveManaList(bool containSub = false)
	{
		List<ELEMENT_TYPE> typeList = new List<ELEMENT_TYPE>(10);
		List<CharaBehavior> targetList = GetAllCharaList(eCharaType.PLAYER);
		foreach (CharaBehavior chr in targetList) {
			if ( chr == null) {
				continue;
			}

			// Inactive members count only when containSub is true. The dead never count.
			if( !chr._isActive && !containSub) {
				continue;
			}

			if (!chr.IsAlive()) {
				continue;
			}

			// A helper counts only if it is also a friend.
			if (chr._param.isHelper && !chr._param.isFriend) {
				continue;
			}

			// Each element type appears at most once, in order of first occurrence.
			ELEMENT_TYPE eleType = Constants.GetJobMana(chr._param.jobType);
			if (!typeList.Contains(eleType)) {
				typeList.Add(eleType);
			}
		}

		return typeList;
	}

	//-------------------------------------------------------------
	public List<CharaBehavior> GetAllCharaList()
	{
		return _aChara;
	}

	//-------------------------------------------------------------
	public List<CharaBehavior> GetAllCharaList(eCharaType type)
	{
		// Returns the stored list itself, not a copy. PLAYER and ENEMY select their own lists, and
		// ALL or any other type gets _aChara.
		List<CharaBehavior> list = _aChara;

		switch (type) {
		case eCharaType.PLAYER:
			list = _aChara_Player;
			break;
		case eCharaType.ENEMY:
			list = _aChara_Enemy;
			break;
		}
		return list;
	}

	//-------------------------------------------------------------
	private eCharaType getTargetCharaType(eCharaType charaType, TARGET_TYPE targetType, CharaBehavior chara)
	{
		// Unprefixed target types keep the passed charaType. p and MYSELF use chara's own side, o
		// the opposite side, and a means ALL.
		eCharaType aaa = charaType;

		switch (targetType) {
		case TARGET_TYPE.RANDOM:
		case TARGET_TYPE.HP_LOW:
		case TARGET_TYPE.HP_HIGHT:
		case TARGET_TYPE.HPMAX_LOW:
		case TARGET_TYPE.HPMAX_HIGHT:
		case TARGET_TYPE.ATK_LOW:
		case TARGET_TYPE.ATK_HIGHT:
		case TARGET_TYPE.LEVEL_LOW:
		case TARGET_TYPE.LEVEL_HIGHT:
		case TARGET_TYPE.DISTANCE_LOW:
		case TARGET_TYPE.DISTANCE_HIGHT:
		case TARGET_TYPE.APPANAGE_NEAR:
		case TARGET_TYPE.APPANAGE_FAR:
		case TARGET_TYPE.APPANAGE_NEAR2:
		case TARGET_TYPE.APPANAGE_FAR2:
		case TARGET_TYPE.GROUP_ALL:
		case TARGET_TYPE.GROUP_ALL_NOMYSELF:
			break;

		case TARGET_TYPE.pRANDOM:
		case TARGET_TYPE.pHP_LOW:
		case TARGET_TYPE.pHP_HIGHT:
		case TARGET_TYPE.pHPMAX_LOW:
		case TARGET_TYPE.pHPMAX_HIGHT:
		case TARGET_TYPE.pATK_LOW:
		case TARGET_TYPE.pATK_HIGHT:
		case TARGET_TYPE.pLEVEL_LOW:
		case TARGET_TYPE.pLEVEL_HIGHT:
		case TARGET_TYPE.pDISTANCE_LOW:
		case TARGET_TYPE.pDISTANCE_HIGHT:
		case TARGET_TYPE.pAPPANAGE_NEAR:
		case TARGET_TYPE.pAPPANAGE_FAR:
		case TARGET_TYPE.pAPPANAGE_NEAR2:
		case TARGET_TYPE.pAPPANAGE_FAR2:
		case TARGET_TYPE.pGROUP_ALL:
		case TARGET_TYPE.pGROUP_ALL_NOMYSELF:
			aaa = chara._type;
			break;

		case TARGET_TYPE.oRANDOM:
		case TARGET_TYPE.oHP_LOW:
		case TARGET_TYPE.oHP_HIGHT:
		case TARGET_TYPE.oHPMAX_LOW:
		case TARGET_TYPE.oHPMAX_HIGHT:
		case TARGET_TYPE.oATK_LOW:
		case TARGET_TYPE.oATK_HIGHT:
		case TARGET_TYPE.oLEVEL_LOW:
		case TARGET_TYPE.oLEVEL_HIGHT:
		case TARGET_TYPE.oDISTANCE_LOW:
		case TARGET_TYPE.oDISTANCE_HIGHT:
		case TARGET_TYPE.oAPPANAGE_NEAR:
		case TARGET_TYPE.oAPPANAGE_FAR:
		case TARGET_TYPE.oAPPANAGE_NEAR2:
		case TARGET_TYPE.oAPPANAGE_FAR2:
		case TARGET_TYPE.oGROUP_ALL:
		case TARGET_TYPE.oGROUP_ALL_NOMYSELF:
			aaa = (chara._type == eCharaType.PLAYER ? eCharaType.ENEMY : eCharaType.PLAYER);
			break;

		case TARGET_TYPE.aRANDOM:
		case TARGET_TYPE.aHP_LOW:
		case TARGET_TYPE.aHP_HIGHT:
		case TARGET_TYPE.aHPMAX_LOW:
		case TARGET_TYPE.aHPMAX_HIGHT:
		case TARGET_TYPE.aATK_LOW:
		case TARGET_TYPE.aATK_HIGHT:
		case TARGET_TYPE.aLEVEL_LOW:
		case TARGET_TYPE.aLEVEL_HIGHT:
		case TARGET_TYPE.aDISTANCE_LOW:
		case TARGET_TYPE.aDISTANCE_HIGHT:
		case TARGET_TYPE.aAPPANAGE_NEAR:
		case TARGET_TYPE.aAPPANAGE_FAR:
		case TARGET_TYPE.aAPPANAGE_NEAR2:
		case TARGET_TYPE.aAPPANAGE_FAR2:
		case TARGET_TYPE.aGROUP_ALL:
		case TARGET_TYPE.aGROUP_ALL_NOMYSELF:
			aaa = eCharaType.ALL;
			break;

		case TARGET_TYPE.MYSELF:
			aaa = chara._type;
			break;
		}

		return aaa;
	}

	//-------------------------------------------------------------
	public List<CharaBehavior> GetMemberList(eCharaType charaType, TARGET_TYPE targetType, CharaBehavior chara, CharaBehavior target_chara, out bool bAll)
	{
		// Starts from the active, alive members of the chosen side. The switch then reorders or
		// trims that list.
		eCharaType aaa = getTargetCharaType(charaType, targetType, chara);

		List<CharaBehavior> hitList = GetMemberList(aaa, true, false, true, false);
		bAll = false;

		switch (targetType) {
		case TARGET_TYPE.RANDOM:
		case TARGET_TYPE.pRANDOM:
		case TARGET_TYPE.oRANDOM:
		case TARGET_TYPE.aRANDOM:
		// Random and any unlisted target types return a shuffled copy, built by repeatedly drawing
		// a random member and removing it from the source list.
		default: {
			List<CharaBehavior> retList = new List<CharaBehavior>(hitList.Count);

			while (hitList.Count > 0) {
				// Range with int arguments excludes the maximum, so the index always falls inside
				// the shrinking list.
				int targetNo = UnityEngine.Random.Range(0, hitList.Count);

				CharaBehavior cb = hitList[targetNo];
				retList.Add(cb);
				hitList.Remove(cb);

				if (hitList.Count <= 0) {
					break;
				}
			}

			return retList;
		}

		case TARGET_TYPE.HP_LOW:
		case TARGET_TYPE.pHP_LOW:
		case TARGET_TYPE.oHP_LOW:
		case TARGET_TYPE.aHP_LOW:
			// The LOW variants sort ascending and the HIGHT variants sort descending by the same
			// field.
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return x._param.hp.CompareTo(y._param.hp);
			}));
			break;

		case TARGET_TYPE.HP_HIGHT:
		case TARGET_TYPE.pHP_HIGHT:
		case TARGET_TYPE.oHP_HIGHT:
		case TARGET_TYPE.aHP_HIGHT:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return y._param.hp.CompareTo(x._param.hp);
			}));
			break;

		case TARGET_TYPE.HPMAX_LOW:
		case TARGET_TYPE.pHPMAX_LOW:
		case TARGET_TYPE.oHPMAX_LOW:
		case TARGET_TYPE.aHPMAX_LOW:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return x._param.hpMax.CompareTo(y._param.hpMax);
			}));
			break;

		case TARGET_TYPE.HPMAX_HIGHT:
		case TARGET_TYPE.pHPMAX_HIGHT:
		case TARGET_TYPE.oHPMAX_HIGHT:
		case TARGET_TYPE.aHPMAX_HIGHT:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return y._param.hpMax.CompareTo(x._param.hpMax);
			}));
			break;

		case TARGET_TYPE.ATK_LOW:
		case TARGET_TYPE.pATK_LOW:
		case TARGET_TYPE.oATK_LOW:
		case TARGET_TYPE.aATK_LOW:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return x._param.normalAtk.CompareTo(y._param.normalAtk);
			}));
			break;

		case TARGET_TYPE.ATK_HIGHT:
		case TARGET_TYPE.pATK_HIGHT:
		case TARGET_TYPE.oATK_HIGHT:
		case TARGET_TYPE.aATK_HIGHT:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return y._param.normalAtk.CompareTo(x._param.normalAtk);
			}));
			break;

		case TARGET_TYPE.LEVEL_LOW:
		case TARGET_TYPE.pLEVEL_LOW:
		case TARGET_TYPE.oLEVEL_LOW:
		case TARGET_TYPE.aLEVEL_LOW:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return x._param.lv.CompareTo(y._param.lv);
			}));
			break;

		case TARGET_TYPE.LEVEL_HIGHT:
		case TARGET_TYPE.pLEVEL_HIGHT:
		case TARGET_TYPE.oLEVEL_HIGHT:
		case TARGET_TYPE.aLEVEL_HIGHT:
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				return y._param.lv.CompareTo(x._param.lv);
			}));
			break;

		case TARGET_TYPE.DISTANCE_LOW:
		case TARGET_TYPE.pDISTANCE_LOW:
		case TARGET_TYPE.oDISTANCE_LOW:
		case TARGET_TYPE.aDISTANCE_LOW: {
			// Distances are measured from target_chara when it is given, otherwise from chara. In
			// the LOW variant that base character is pushed to the end of the order.
			CharaBehavior base_chara = (target_chara == null ? chara : target_chara);
			Vector3 pos = base_chara._transform.position;
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				// 自分を候補にいれない
				if (x == base_chara) {
					return 1;
				}
				if (y == base_chara) {
					return -1;
				}
				float t1 = (x._transform.position - pos).sqrMagnitude;
				float t2 = (y._transform.position - pos).sqrMagnitude;
				return t1.CompareTo(t2);
			}));
			break;
			}

		case TARGET_TYPE.DISTANCE_HIGHT:
		case TARGET_TYPE.pDISTANCE_HIGHT:
		case TARGET_TYPE.oDISTANCE_HIGHT:
		case TARGET_TYPE.aDISTANCE_HIGHT: {
			CharaBehavior base_chara = (target_chara == null ? chara : target_chara);
			Vector3 pos = base_chara._transform.position;
			hitList.Sort((System.Comparison<CharaBehavior>)
				((CharaBehavior x, CharaBehavior y) => {
				float t1 = (x._transform.position - pos).sqrMagnitude;
				float t2 = (y._transform.position - pos).sqrMagnitude;
				return t2.CompareTo(t1);
			}));
			break;
			}

		case TARGET_TYPE.APPANAGE_NEAR:
		case TARGET_TYPE.pAPPANAGE_NEAR:
		case TARGET_TYPE.oAPPANAGE_NEAR:
		case TARGET_TYPE.aAPPANAGE_NEAR:
			// For a player caster, NEAR puts the largest x first. For an enemy caster it puts the
			// smallest x first. FAR reverses both.
			if (chara._type == eCharaType.PLAYER) {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					float t1 = x._transform.position.x;
					float t2 = y._transform.position.x;
					return t2.CompareTo(t1);
				}));
			} else {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					float t1 = x._transform.position.x;
					float t2 = y._transform.position.x;
					return t1.CompareTo(t2);
				}));
			}
			break;

		case TARGET_TYPE.APPANAGE_FAR:
		case TARGET_TYPE.pAPPANAGE_FAR:
		case TARGET_TYPE.oAPPANAGE_FAR:
		case TARGET_TYPE.aAPPANAGE_FAR:
			if (chara._type == eCharaType.PLAYER) {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					float t1 = x._transform.position.x;
					float t2 = y._transform.position.x;
					return t1.CompareTo(t2);
				}));
			} else {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					float t1 = x._transform.position.x;
					float t2 = y._transform.position.x;
					return t2.CompareTo(t1);
				}));
			}
			break;

		// Like NEAR, but the caster is always pushed to the end of the order.
		case TARGET_TYPE.APPANAGE_NEAR2:  // 自身を含めた前衛から
		case TARGET_TYPE.pAPPANAGE_NEAR2:
		case TARGET_TYPE.oAPPANAGE_NEAR2:
		case TARGET_TYPE.aAPPANAGE_NEAR2:
			if (chara._type == eCharaType.PLAYER) {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					if (x == chara) {
						return 1;
					} else if (y == chara) {
						return -1;
					} else {
						float t1 = x._transform.position.x;
						float t2 = y._transform.position.x;
						return t2.CompareTo(t1);
					}
				}));
			} else {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					if (x == chara) {
						return 1;
					} else if (y == chara) {
						return -1;
					} else {
						float t1 = x._transform.position.x;
						float t2 = y._transform.position.x;
						return t1.CompareTo(t2);
					}
				}));
			}
			break;

		case TARGET_TYPE.APPANAGE_FAR2: // 自身を含めた後衛から
		case TARGET_TYPE.pAPPANAGE_FAR2:
		case TARGET_TYPE.oAPPANAGE_FAR2:
		case TARGET_TYPE.aAPPANAGE_FAR2:
			if (chara._type == eCharaType.PLAYER) {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					if (x == chara) {
						return 1;
					} else if (y == chara) {
						return -1;
					} else {
						float t1 = x._transform.position.x;
						float t2 = y._transform.position.x;
						return t1.CompareTo(t2);
					}
				}));
			} else {
				hitList.Sort((System.Comparison<CharaBehavior>)
					((CharaBehavior x, CharaBehavior y) => {
					if (x == chara) {
						return 1;
					} else if (y == chara) {
						return -1;
					} else {
						float t1 = x._transform.position.x;
						float t2 = y._transform.position.x;
						return t2.CompareTo(t1);
					}
				}));
			}
			break;

		case TARGET_TYPE.GROUP_ALL:
		case TARGET_TYPE.pGROUP_ALL:
		case TARGET_TYPE.oGROUP_ALL:
		case TARGET_TYPE.aGROUP_ALL:
			// bAll tells the caller to use the whole list instead of one target.
			bAll = true;
			break;

		case TARGET_TYPE.GROUP_ALL_NOMYSELF:
		case TARGET_TYPE.pGROUP_ALL_NOMYSELF:
		case TARGET_TYPE.oGROUP_ALL_NOMYSELF:
		case TARGET_TYPE.aGROUP_ALL_NOMYSELF:
			bAll = true;
			// Removes the caster if it is in the list. Otherwise the list is unchanged.
			hitList.Remove(chara);
			break;

		case TARGET_TYPE.MYSELF: // 自身のみ
			// The result is exactly the caster, even if it failed the active or alive filter.
			hitList.Clear();
			hitList.Add(chara);
			break;
		}
		return hitList;
	}

	//--------------------
	public List<CharaBehavior> GetWaveDeadEnemy()
	{
		// Returns the stored list itself, so removing from it changes the manager's own state.
		return _aChara_EnemyWaveDead;
	}

	//--------------------
	public void deleteWaveDeadEnemy(CharaBehavior cb)
	{
		_aChara_EnemyWaveDead.Remove(cb);
	}

	//--------------------
	public void deleteAllWaveDeadEnemy()
	{
		// Destroys every stored enemy object and then empties the list.
		_aChara_EnemyWaveDead.ForEach(delegate(CharaBehavior cb) {
			Destroy(cb.gameObject);
		});
		_aChara_EnemyWaveDead.Clear();
	}
	//--------------------
	/// ウェーブで死亡した味方キャラリストを返します
	public List<CharaBehavior> GetWaveDeadPlayer()
	{
		return _aChara_PlayerWaveDead;
	}
	//--------------------
	/// 味方キャラをウェーブで死亡した味方キャラのリストから削除します
	public void deleteWaveDeadPlayer(CharaBehavior cb)
	{
		_aChara_PlayerWaveDead.Remove(cb);
	}
	//--------------------
	/// ウェーブで死亡した味方キャラのリストを全消去します
	public void deleteAllWaveDeadPlayer()
	{
		// Only empties the list. The players stay registered in _aChara and _aChara_Player.
		_aChara_PlayerWaveDead.Clear();
	}

	//--------------------
	public void ProduceTreasureBox(Vector3 pos, TreasureType type, int index, bool isRaid)
	{
		// At most four boxes are produced per battle. Later calls do nothing and add nothing to
		// the box mission count.
		if ( _treasureNum == 4 ) {
			return;
		}

		_interfaceManager.GetBattleGUI().ProduceTreasureBox(_treasureNum, pos, type, isRaid);
		_treasureNum++;
		_Mission_box.Value++;
		// Records which enemy index dropped each box, when the battle data provides a list for it.
		if (_DataManager_battle.treasureOwnerIndex != null) {
			_DataManager_battle.treasureOwnerIndex.Add(index);
		}
	}

	//--------------------
	public int GetTreasureNum()
	{
		return _treasureNum;
	}
	//--------------------
	public float GetBossLine()
	{
		// -1 when no living big boss was found in the latest Battle step.
		return _bossLine;
	}
	//--------------------
	/// _bossLineから十分に離す距離
	public float GetBossLineDist()
	{
		return _bossLineDistance;
	}

	public void SetStartReqFriend()
	{
		// Forwarded only while a win panel exists. Otherwise the call does nothing.
		if ( _resultWin != null ) {
			_resultWin.SetStartReqFriend();
		}
	}

	public bool IsWaitReqFriend()
	{
		bool bWait = false;
		// Without a tutorial component there is never a wait.
		if (_tutorial != null) {
			bWait = _tutorial.IsWaitReqFriend();
		}
		return bWait;
	}

	public void addWallTransform(Transform wall) {
		// Duplicates are not checked. Removal takes out one matching entry.
		_arrayWallTransform.Add(wall);
	}
	
	public void deleteWallTransform(Transform wall) {
		_arrayWallTransform.Remove(wall);
	}

	public List<Transform> getWallTransform() {
		return _arrayWallTransform;
	}

	public int addBombTransform(BombThrowCtrl wall) {
		// Returns the list position the bomb was added at, for example 0 for the first bomb and 1
		// for the second.
		int bombBackNo = _arrayBombTransform.Count;
		_arrayBombTransform.Add(wall);
		return bombBackNo;
	}
	
	public void deleteBombTransform(BombThrowCtrl wall) {
		_arrayBombTransform.Remove(wall);
	}

	
	public List<BombThrowCtrl> getBombTransform() {
		return _arrayBombTransform;
	}

	/// <summary>
	/// Destroyed or null entries are skipped, and both lists are emptied afterward.
	/// </summary>
	public void forceClearWall() {
		foreach (Transform wall in _arrayWallTransform) {
			if (wall != null) {
				Destroy(wall.gameObject);
			}
		}
		_arrayWallTransform.Clear();

		foreach (BombThrowCtrl wall in _arrayBombTransform) {
			if (wall != null) {
				Destroy(wall.gameObject);
			}
		}
		_arrayBombTransform.Clear();

	}

	internal string makeMissionBattle() {
		// Builds the mission JSON by hand, with keys in a fixed order. The values are plain
		// integers, so no escaping is needed.
		System.Text.StringBuilder cBattle = new System.Text.StringBuilder();
		cBattle.Append("{");

		cBattle.Append("\"cid\":[");
		// Writes the cids comma-separated with no trailing comma, for example [101,102]. An empty
		// list gives [].
		for (int i = 0; i < _Mission_CIDList.Count; i++) {
			MemShuffle.ParamS_int cid = _Mission_CIDList[i];
			if (i == _Mission_CIDList.Count - 1) {
				cBattle.Append(cid.Value);
			} else {
				cBattle.Append(cid.Value + ",");
			}
		}
		cBattle.Append("],");
		cBattle.Append("\"fid\":" + _Mission_FID.Value + ",");
		cBattle.Append("\"ms\":" + _Mission_ms.Value + ",");
		cBattle.Append("\"md\":" + _Mission_md.Value + ",");
		cBattle.Append("\"sc\":{");
		cBattle.Append("\"1\":" + _Mission_sc1.Value + ",");
		cBattle.Append("\"2\":" + _Mission_sc2.Value + ",");
		cBattle.Append("\"3\":" + _Mission_sc3.Value + ",");
		cBattle.Append("\"4\":" + _Mission_sc4.Value);
		cBattle.Append("},");
		cBattle.Append("\"es\":" + _Mission_es.Value + ",");
		cBattle.Append("\"at\":" + _Mission_at.Value + ",");
		cBattle.Append("\"he\":" + _Mission_he.Value + ",");
		cBattle.Append("\"da\":" + _Mission_da.Value + ",");
		cBattle.Append("\"ba\":" + _Mission_ba.Value + ",");
		cBattle.Append("\"bu\":" + _Mission_bu.Value + ",");
		cBattle.Append("\"job\":{");
		// Job keys 0 to 4 hold the WARRIOR, ARCHERY, WIZARD, HEALER and SHIELD counts, the same
		// numbering Mission_FinishJob stores in fj.
		cBattle.Append("\"0\":" + _Mission_j_se.Value + ",");
		cBattle.Append("\"1\":" + _Mission_j_yu.Value + ",");
		cBattle.Append("\"2\":" + _Mission_j_ma.Value + ",");
		cBattle.Append("\"3\":" + _Mission_j_so.Value + ",");
		cBattle.Append("\"4\":" + _Mission_j_ki.Value);
		cBattle.Append("},");
		cBattle.Append("\"weapon\":{");
		// Weapon keys 0 to 5 and 8 to 10 use the same numbering as Mission_FinishWeapon, so key 8
		// holds the FIST count.
		cBattle.Append("\"0\":" + _Mission_w_za.Value + ",");
		cBattle.Append("\"1\":" + _Mission_w_da.Value + ",");
		cBattle.Append("\"2\":" + _Mission_w_to.Value + ",");
		cBattle.Append("\"3\":" + _Mission_w_yu.Value + ",");
		cBattle.Append("\"4\":" + _Mission_w_ma.Value + ",");
		cBattle.Append("\"5\":" + _Mission_w_se.Value + ",");
		cBattle.Append("\"8\":" + _Mission_w_ke.Value + ",");
		cBattle.Append("\"9\":" + _Mission_w_ju.Value + ",");
		cBattle.Append("\"10\":" + _Mission_w_so.Value);
		cBattle.Append("},");
		cBattle.Append("\"box\":" + _Mission_box.Value + ",");
		cBattle.Append("\"um\":{");
		cBattle.Append("\"1\":" + _Mission_um1.Value + ",");
		cBattle.Append("\"2\":" + _Mission_um2.Value + ",");
		cBattle.Append("\"3\":" + _Mission_um3.Value);
		cBattle.Append("},");
		cBattle.Append("\"fj\":" + _Mission_fj.Value + ",");
		cBattle.Append("\"fw\":" + _Mission_fw.Value + ",");
		cBattle.Append("\"fo\":" + _Mission_fo.Value + ",");

		// cc is the number of continues plus one, so a battle with no continue reports 1.
		int missionCc = GetContinueCount() + 1;
		cBattle.Append("\"cc\":" + missionCc);
		cBattle.Append("}");

		return cBattle.ToString();
	}

	/// <summary>
	/// Returns a fixed mission string with the same keys as makeMissionBattle. Every counter is 0,
	/// fj and fw are -1, and cc is 1.
	/// </summary>
	static internal string dummyMissionResult() {
		System.Text.StringBuilder cBattle = new System.Text.StringBuilder();

		cBattle.Append("{");
		cBattle.Append("\"cid\":[7015],");
		cBattle.Append("\"fid\":0,");
		cBattle.Append("\"ms\":0,");
		cBattle.Append("\"md\":0,");
		cBattle.Append("\"sc\":{");
		cBattle.Append("\"1\":0,");
		cBattle.Append("\"2\":0,");
		cBattle.Append("\"3\":0,");
		cBattle.Append("\"4\":0" );
		cBattle.Append("},");
		cBattle.Append("\"es\":0,");
		cBattle.Append("\"at\":0,");
		cBattle.Append("\"he\":0,");
		cBattle.Append("\"da\":0,");
		cBattle.Append("\"ba\":0,");
		cBattle.Append("\"bu\":0,");
		cBattle.Append("\"job\":{");
		cBattle.Append("\"0\":0,");
		cBattle.Append("\"1\":0,");
		cBattle.Append("\"2\":0,");
		cBattle.Append("\"3\":0,");
		cBattle.Append("\"4\":0" );
		cBattle.Append("},");
		cBattle.Append("\"weapon\":{");
		cBattle.Append("\"0\":0,");
		cBattle.Append("\"1\":0,");
		cBattle.Append("\"2\":0,");
		cBattle.Append("\"3\":0,");
		cBattle.Append("\"4\":0,");
		cBattle.Append("\"5\":0,");
		cBattle.Append("\"8\":0,");
		cBattle.Append("\"9\":0,");
		cBattle.Append("\"10\":0" );
		cBattle.Append("},");
		cBattle.Append("\"box\":0,");
		cBattle.Append("\"um\":{");
		cBattle.Append("\"1\":0,");
		cBattle.Append("\"2\":0,");
		cBattle.Append("\"3\":0" );
		cBattle.Append("},");
		cBattle.Append("\"fj\":-1,");
		cBattle.Append("\"fw\":-1,");
		cBattle.Append("\"fo\":0,");
		cBattle.Append("\"cc\":1" );
		cBattle.Append("}");

		return cBattle.ToString();
	}

	private void Mission_CountJobWeapon() {
		List<CharaBehavior> pJobs = GetAllCharaList(eCharaType.PLAYER);
		// Rebuilds the cid list, but the job and weapon counters keep adding to earlier totals.
		_Mission_CIDList.Clear();

		pJobs.ForEach(delegate(CharaBehavior cb) {
			JOB_TYPE job = cb._param.jobType;
			switch (job) {
			case JOB_TYPE.WARRIOR:
				_Mission_j_se.Value++;
				break;
			case JOB_TYPE.SHIELD:
				_Mission_j_ki.Value++;
				break;
			case JOB_TYPE.ARCHERY:
				_Mission_j_yu.Value++;
				break;
			case JOB_TYPE.WIZARD:
				_Mission_j_ma.Value++;
				break;
			case JOB_TYPE.HEALER:
				_Mission_j_so.Value++;
				break;
			default:
				break;
			}

			// Weapons unknown to DataManager.weapon, or of a kind outside these cases, are not
			// counted.
			weaponParameter weaponPara = DataManager.weapon.get(cb._param.weaponID);
			if (weaponPara != null) {
				switch (weaponPara.type) {
				case WeaponKind.SWORD:
					_Mission_w_za.Value++;
					break;
				case WeaponKind.AXE:
					_Mission_w_da.Value++;
					break;
				case WeaponKind.MACE:
					_Mission_w_to.Value++;
					break;
				case WeaponKind.BOW:
					_Mission_w_yu.Value++;
					break;
				case WeaponKind.EVIL:
					_Mission_w_ma.Value++;
					break;
				case WeaponKind.HOLY:
					_Mission_w_se.Value++;
					break;
				case WeaponKind.FIST:
					_Mission_w_ke.Value++;
					break;
				case WeaponKind.GUN:
					_Mission_w_ju.Value++;
					break;
				case WeaponKind.RIFLE:
					_Mission_w_so.Value++;
					break;
				}
			}

			// Helpers and friends are reported through fid rather than the cid list.
			if (cb._param.isHelper || cb._param.isFriend) {
				_Mission_FID.Value = cb._param.cid;
			} else {
				_Mission_CIDList.Add(new MemShuffle.ParamS_int(cb._param.cid));
			}
		});
	}

	internal void Mission_incManaSlot() {
		_Mission_ms.Value++;
	}

	internal void Mission_damageValue(int damage) {
		// Keeps only the largest damage seen. A damage of 120 after 150 changes nothing.
		int nMax = _Mission_md.Value;
		if (nMax < damage) {
			_Mission_md.Value = damage;
		}
	}

	internal void Mission_countChain(int chain) {
		// Only chains 1 to 4 are counted. Any other length is ignored.
		if (chain == 1) {
			_Mission_sc1.Value++;
		} else if (chain == 2) {
			_Mission_sc2.Value++;
		} else if (chain == 3) {
			_Mission_sc3.Value++;
		} else if (chain == 4) {
			_Mission_sc4.Value++;
		}
	}

	/// <summary>
	/// Only sets flags and never clears them, so calling it repeatedly accumulates categories. A
	/// skill can set several, as LOCKED_HEAL sets both bDance and bHeal.
	/// </summary>
	private void Mission_execSkill_sub(SKILL_TYPE skill_type, ref bool bAttack, ref bool bBarrier, ref bool bBuff, ref bool bDance, ref bool bHeal) {
		switch (skill_type) {
		case SKILL_TYPE.ATTACK_NORMAL:
		case SKILL_TYPE.ATTACK_REPEAT:
		case SKILL_TYPE.ATTACK_DASH:
		case SKILL_TYPE.ATTACK_AREA:
		case SKILL_TYPE.ATTACK_ALL:
		case SKILL_TYPE.SHOOT_NORMAL:
		case SKILL_TYPE.SHOOT_BACK:
		case SKILL_TYPE.SHOOT_RANDOM:
			bAttack = true;
			break;
		case SKILL_TYPE.CREATE_TRAP:
		case SKILL_TYPE.CREATE_WALL:
			break;
		case SKILL_TYPE.HEAL_OWN:
		case SKILL_TYPE.HEAL_ALL:
			bHeal = true;
			break;
		case SKILL_TYPE.SUPPORT_OWN:
		case SKILL_TYPE.SUPPORT_ALL:
		case SKILL_TYPE.SUPPORT_RANDOM:
			bBuff = true;
			break;
		case SKILL_TYPE.SHIELD_OWN:
		case SKILL_TYPE.SHIELD_ALL:
			bBarrier = true;
			break;
		case SKILL_TYPE.GATHER_ENEMY:
		case SKILL_TYPE.SUMMON:
			break;
		case SKILL_TYPE.DAMAGED_ATTACK:
		case SKILL_TYPE.DAMAGED_SHOOT:
			bAttack = true;
			break;
		case SKILL_TYPE.DAMAGED_SUPPORT:
			bBuff = true;
			break;
		case SKILL_TYPE.ATTACK_FRONT:
			bAttack = true;
			break;
		case SKILL_TYPE.LOCKED_SUPPORT:
		case SKILL_TYPE.LOCKED_CURSE:
			bDance = true;
			break;
		case SKILL_TYPE.ADDITION_OWN:
		case SKILL_TYPE.ADDITION_ALL:
			bBuff = true;
			break;
		case SKILL_TYPE.REGENERATION_ALL:
		case SKILL_TYPE.HEAL_WEAK:
			bHeal = true;
			break;
		case SKILL_TYPE.ATTACK_HIGHJUMP:
			bAttack = true;
			break;
		case SKILL_TYPE.LOCKED_HEAL:
			bDance = true;
			bHeal = true;
			break;
		case SKILL_TYPE.HEAL_POWER:
		case SKILL_TYPE.HEAL_DEFENSE:
			bHeal = true;
			bBuff = true;
			break;
		case SKILL_TYPE.FALL_AREA:
		case SKILL_TYPE.SHOOT_FRONT:
		case SKILL_TYPE.SNIPE_AREA:
			bAttack = true;
			break;
		case SKILL_TYPE.STEEL_GUARD:
			break;
		case SKILL_TYPE.SHOOT_CURSE:
		case SKILL_TYPE.ATTACK_CURSE:
		case SKILL_TYPE.SHOOT_SET:
		case SKILL_TYPE.MAGIC_CIRCLE:
		case SKILL_TYPE.ATTACK_BREATH:
		case SKILL_TYPE.ARMOR_BREAK:
		case SKILL_TYPE.KNUCKLE_RUSH:
		case SKILL_TYPE.SHOOT_REPEAT:
			bAttack = true;
			break;
		case SKILL_TYPE.LOCKED_MAGNET:
			bDance = true;
			break;
		case SKILL_TYPE.HEAL_STRENGTH:
			bHeal = true;
			bBuff = true;
			break;
		case SKILL_TYPE.SHOOT_SPREAD:
		case SKILL_TYPE.ATTACK_THROW:
		case SKILL_TYPE.SHOOT_DOUBLE:
			bAttack = true;
			break;
		case SKILL_TYPE.SHOOT_HEAL:
			bAttack = true;
			bHeal = true;
			break;
		case SKILL_TYPE.DAMAGE_AREA:
			bAttack = true;
			break;
		case SKILL_TYPE.PCOMMAND:
			break;
		case SKILL_TYPE.BOMB_THROW:
		case SKILL_TYPE.DUAL_SPIRAL:
		case SKILL_TYPE.SHOOT_LASER:
			bAttack = true;
			break;
		case SKILL_TYPE.TARGET_CURSE:
			break;
		case SKILL_TYPE.LOCKED_TARGET_CURSE:
			bDance = true;
			break;
		case SKILL_TYPE.SHOOT_TARGET:
			bAttack = true;
			break;
		}
	}

	internal void Mission_execSkill(CharaBehavior cb) {
		SKILL_TYPE skill_type = (SKILL_TYPE) cb._param.atvSkillID;
		// Each category counts at most once per use, even when several flags are set. Skill costs
		// 1 to 3 are counted separately, and any other cost is not counted.
		bool bAttack = false, bBarrier = false, bBuff = false, bDance = false, bHeal = false;
		Mission_execSkill_sub(skill_type, ref bAttack, ref bBarrier, ref bBuff, ref bDance, ref bHeal);

		if (bAttack) {
			_Mission_at.Value++;
		}
		if (bBarrier) {
			_Mission_ba.Value++;
		}
		if (bBuff) {
			_Mission_bu.Value++;
		}
		if (bDance) {
			_Mission_da.Value++;
		}
		if (bHeal) {
			_Mission_he.Value++;
		}
		switch (cb._param.skillCost) {
		case 1:
			_Mission_um1.Value++;
			break;
		case 2:
			_Mission_um2.Value++;
			break;
		case 3:
			_Mission_um3.Value++;
			break;
		}
	}

	internal void Mission_execSkillPattern(CharaBehavior cb, BattleBossPattern pattern) {
		List<BattleBossSkill> liPB = pattern.getListBattleBossSkill();
		if (liPB == null) {
			return;
		}

		bool bAttack = false, bBarrier = false, bBuff = false, bDance = false, bHeal = false;
		foreach (BattleBossSkill pb in liPB) {
			// Flags are combined across all qualifying skills of the pattern, so the whole pattern
			// adds at most one to each category.
			if (pb.skillid != 0 && pb.skillid0 != -1) {
				SKILL_TYPE skill_type = (SKILL_TYPE)pb.skillid0;
				Mission_execSkill_sub(skill_type, ref bAttack, ref bBarrier, ref bBuff, ref bDance, ref bHeal);
			}
		}

		if (bAttack) {
			_Mission_at.Value++;
		}
		if (bBarrier) {
			_Mission_ba.Value++;
		}
		if (bBuff) {
			_Mission_bu.Value++;
		}
		if (bDance) {
			_Mission_da.Value++;
		}
		if (bHeal) {
			_Mission_he.Value++;
		}
		switch (cb._param.skillCost) {
		case 1:
			_Mission_um1.Value++;
			break;
		case 2:
			_Mission_um2.Value++;
			break;
		case 3:
			_Mission_um3.Value++;
			break;
		}
	}

	internal void Mission_FinishJob(JOB_TYPE job) {
		// Stores the job number used by the "job" keys, or -1 for any other job.
		switch (job) {
		default:
			_Mission_fj.Value = -1;
			break;
		case JOB_TYPE.WARRIOR:
			_Mission_fj.Value = 0;
			break;
		case JOB_TYPE.ARCHERY:
			_Mission_fj.Value = 1;
			break;
		case JOB_TYPE.WIZARD:
			_Mission_fj.Value = 2;
			break;
		case JOB_TYPE.HEALER:
			_Mission_fj.Value = 3;
			break;
		case JOB_TYPE.SHIELD:
			_Mission_fj.Value = 4;
			break;
		}
	}

	internal void Mission_FinishWeapon(WeaponKind wep) {
		// Stores the weapon number used by the "weapon" keys, or -1 for any other kind.
		switch (wep) {
		default:
			_Mission_fw.Value = -1;
			break;
		case WeaponKind.SWORD:
			_Mission_fw.Value = 0;
			break;
		case WeaponKind.AXE:
			_Mission_fw.Value = 1;
			break;
		case WeaponKind.MACE:
			_Mission_fw.Value = 2;
			break;
		case WeaponKind.BOW:
			_Mission_fw.Value = 3;
			break;
		case WeaponKind.EVIL:
			_Mission_fw.Value = 4;
			break;
		case WeaponKind.HOLY:
			_Mission_fw.Value = 5;
			break;
		case WeaponKind.FIST:
			_Mission_fw.Value = 8;
			break;
		case WeaponKind.GUN:
			_Mission_fw.Value = 9;
			break;
		case WeaponKind.RIFLE:
			_Mission_fw.Value = 10;
			break;
		}
	}

	internal void Mission_FinishPoison(bool flag) {
		// Stores 1 or 0. The latest call replaces the previous value.
		_Mission_fo.Value = flag ? 1 : 0;
	}
}


// EOF
