// ルーレット
using UnityEngine;
using System;

/// <summary>
/// Plays a fixed-outcome roulette reward presentation: Init receives the winning slot, the payout
/// history and the multiplier, and fills the eight slots from the quest's reward list. Update steps
/// through RouletteSeq each frame. It loads voices, then waits for a flick on one of the four slide
/// boards, a 5 second timeout or a skip. It spins at a constant rate until the wheel has passed
/// enough slots and reached _stopIdx, then decelerates until the pointer rests on the winning slot.
/// After that it shows the reward dialog and raises the flag read by isCasinoFinish. Init must run
/// before Update reaches the spin, since the hit index, reward list and skip button state come from
/// it.
/// </summary>
public class CasinoManager_Roulette : CasinoManager
{
	
	// カットイン演出種別.
	private enum CutInEffectType
	{
		None = 0,
		/// <summary>
		/// Dealer is the only type ever assigned, in the StopWait step, and it gates the rare-voice
		/// playback.
		/// </summary>
		Dealer,
		Hero,
		Max,
	};

	/// <summary>
	/// Update advances through these values in declared order, and the drag-begin handler compares
	/// their ordinals, so reordering them changes when flicks are accepted.
	/// </summary>
	private enum RouletteSeq
	{
		kSeqLoad = 0,
		kSeqLoadWait,
		kSeqStartWait,
		kSeqRoulette,
		kSeqStopWait,
		kSeqRewardGetStart,
		kSeqRewardGet,
		kSeqEnd,
	};
	
	/// <summary>
	/// Eight slots over 360 degrees gives the 45-degree slot width used as a literal in
	/// getRouletteIdx and compPosition.
	/// </summary>
	private const int   _iconNum = 8;				// アイコン数
	
	/// <summary>
	/// calcFirstSpeed snaps every start speed to one of these four tiers, and the deceleration,
	/// stop and cut-in helpers all branch on them.
	/// </summary>
	private const float _firstSpeedMax = 720f;		// 初速上限
	private const float _firstSpeedMiddle = 540f;	// 初速普通
	private const float _firstSpeedLow = 360f;		// 初速中
	private const float _firstSpeedMin = 120f;		// 初速下限
	/// <summary>
	/// Set from the flick distance and clamped to the range 10 to 15 in calcFirstSpeed.
	/// </summary>
	private float _reduceSpeedRate = 1f;			// 減速率 1がMAX
	private const float _reduceSpeedRateMax = 15f;	// 減速率上限
	/// <summary>
	/// Besides clamping, this 10 also serves as the flick distance threshold in pixels, as the
	/// distance-to-speed multiplier, and as the steps-per-second of the limited GET effect sweep.
	/// </summary>
	private const float _reduceSpeedRateMin = 10f;	// 減速率下限
	
	private const int _rouletteDivisionNum = 8;		// ルーレットの枠分け
	/// <summary>
	/// 5.625 times 8 is 45, so one slot is eight of these steps, and 5.625 times 4 = 22.5 is the
	/// middle of a slot, where the pointer index changes.
	/// </summary>
	private const float _rouletteDivisionAngle = 5.625f;// ルーレットの枠角度
	
	private CasinoManager_Roulette.CutInEffectType _cutInEffectType = CasinoManager_Roulette.CutInEffectType.None;	// カットイン演出.
	private bool _bEndFlag = false;							// スキャン終了.
	private bool _bLoadDone = false;						// ロード完了.

	public GameObject _RouletteRoot = null;					// ルーレットルートオブジェクト
	public GameObject _MagicCircle = null;					// 魔法陣
	public GameObject _CasinoBoad = null;					// ボード
	public GameObject _BoadEffect = null;					// ボードエフェクト
	public GameObject _RouletteStartEffect = null;			// ルーレット始動エフェクト
	public GameObject _RotationArrow = null;				// 矢印回転エフェクト
	public GameObject[] _slideBoad = new GameObject[4];		// フリック範囲

	public UISprite[] _rewardIcon = new UISprite[_iconNum];	// 報酬のスプライト
	public UISprite[] _rewardLimited = new UISprite[_iconNum];	// 限定スプライト（報酬の下）
	public UILabel[] _rewardName = new UILabel[_iconNum];	// 報酬の名前
	public GameObject[] _rewardList = new GameObject[_iconNum];// 報酬の枠のルート
	public GameObject[] _rewardFrameEff = new GameObject[_iconNum];// 報酬の枠のエフェクトルート
	public GameObject[] _rewardFrameLimitedEff = new GameObject[_iconNum];// 報酬の枠のエフェクトルート
	public UISprite[] _rewardDoubleUp = new UISprite[_iconNum];	// 報酬倍率
	public UILabel[] _rewardDoubleUpValue = new UILabel[_iconNum];	// 報酬倍率
	public UISprite[] _rewardBase = new UISprite[_iconNum];	// 報酬背景
	public UISprite[] _rewardArrow = new UISprite[_iconNum];	// 現在当選枠の矢印
	public GameObject _nullGetReward = null;				// 報酬演出を出す際の親

	public GameObject _nullRareInfo = null;					// レア報酬お知らせNullオブジェクト
	public UITexture _rouletteBoard = new UITexture();		// ルーレットボード
	public UISprite[] _rouletteReward = new UISprite[_iconNum];	// ルーレット上の報酬画像
	public GameObject[] _rouletteRewardTex = new GameObject[_iconNum];	// ルーレット上の報酬画像
	public UISprite[] _rouletteLimited = new UISprite[_iconNum];	// ルーレット上の限定画像
	public GameObject[] _rouletteLimitedBoad = new GameObject[_iconNum];	// ルーレット上の限定用のボード
	public UIButton _buttonSkip = null;						// スキップボタン
	public TweenAlpha _pageFader = null;						// フェード
	private bool _isSkip = false;						// スキップフラグ

	public GameObject[] _rouletteLimitedEff = new GameObject[_iconNum];	// ルーレット上の限定画像エフェクト
	public GameObject[] _rouletteLimitedGetEff = new GameObject[_iconNum];	// ルーレット上の限定画像GETエフェクト
	public GameObject _rouletteArrow = null;				// ルーレットの当選枠のスプライト（矢印）
	public GameObject[] _rouletteUp = new GameObject[_iconNum];	// ルーレットの倍率のスプライト
	public UILabel[] _rouletteUpRateText = new UILabel[_iconNum];// ルーレットの倍率のテキスト
	public UISprite[] _rouletteDoubleUpEff = new UISprite[_iconNum];// ルーレットの倍率エフェクト
	/// <summary>
	/// Counts StartWait frames in which a multiplier mark animation was restarted; after 4 such
	/// frames no more replays start.
	/// </summary>
	private int _doubleUpEffCnt = 0;

	private RewardData[] _rouletteRewardList = null;		// 報酬一覧
	private QuestDigest _selectedQuest = null;

	enum FlickSide
	{
		SlideRight = 0,
		SlideLeft,
		SlideTop,
		SlideBottom
	};

	/// <summary>
	/// Incremented in Update each time the slot under the pointer changes; checkStopStart reads it
	/// to decide when deceleration may begin.
	/// </summary>
	private int _slideNum = 0;// デバッグ用にルーレットのアイコンがスライドした回数を記録しておく.
	/// <summary>
	/// setActiveReward copies this into _preRouletteIdx before updating it, so Update can detect a
	/// slot change after the state switch.
	/// </summary>
	private int  _rouletteIdx = 0;							// 現在のルーレット位置（アイコン）
	private int  _preRouletteIdx = 0;						// まえのルーレット位置（アイコン）
	private int _modeCnt = 0;								// カウント用
	private int _seqCount = 0;								// シーケンスカウント
	private int _tryCount = 0;								// ルーレット回数

	private int _hitRouletteIdx = 0;						// 当たり位置
	private int _valueUpRate = 0;							// 当たった報酬の倍率
	/// <summary>
	/// Slot that must be under the pointer before deceleration begins; setStopIdx sets it a
	/// tier-dependent number of slots past the hit.
	/// </summary>
	private int _stopIdx = 0;								// ストップ位置
	/// <summary>
	/// 0 selects the first half of a slot (stop angle 0 to 19), 1 the second half (25 to 44);
	/// compPosition compares against both.
	/// </summary>
	private int _stopDivision = 0;							// ストップ区画
	private int _stopAngle = 0;								// ストップ角度

	private int[] _roulettePayOut = null;						// ルーレット演出用の抽選履歴
	/// <summary>
	/// Payout counts as they stood before this spin, which is the new counts with the hit slot
	/// reduced by one; setReward uses it to dim limited rewards already won.
	/// </summary>
	private int[] _preRoulettePayOut = null;					// ルーレット演出用の抽選履歴
	private int[] _valueUpRateList = null;					// 各報酬の倍率

	private bool _enableFlick = false;						// フリック可能フラグ
	private FlickSide _startFlickSide;						// フリック開始サイド
	private Vector2 _flickStartPos;							// フリック開始位置
	private float _startSpeed = 0f;							// 初速
	private float _nowSpeed = 0f;							// 現在の速度
	private float _nowReduceRate = 0f;						// 現在の減速率

	protected PanelGetItem _itemGetEffect = null;			// アイテムゲットエフェクト
	private GameObject _rareInfoDealer = null;				// レア報酬お知らせNullオブジェクト
	
	/// <summary>
	/// Per-step timer, reset to 0 on most sequence transitions.
	/// </summary>
	private float _fTimer = 0;
	/// <summary>
	/// Time at which the wheel settled on the hit slot; 0 means it has not settled yet.
	/// </summary>
	private float _fEndTime = 0f;
	/// <summary>
	/// Set in Init for half of the spins whose hit is limited or multiplied, and cleared once the
	/// dealer cut-in has started.
	/// </summary>
	private bool _isCutIn = false;
	private readonly string _rareVoice = "VOICE_CSN01"; //VOICE_CSN01	レア演出の声
	private readonly string _congVoice = "VOICE_CSN02"; //VOICE_CSN02	おめでとうの声
	private bool _playVoice = false;
	private bool _playCongratulations = false;

	// 画像.
	private Texture2D _rouletteBoadGold;
	private Texture2D _rouletteBoadSilver;
	private Texture2D _rouletteBoadBronze;

	private RouletteSeq	_seqRoulette = RouletteSeq.kSeqLoad;		// カジノ演出


	public override bool isCasinoFinish()
	{
		return _bEndFlag;
	}

	public override bool isLoadDone()
	{
		return _bLoadDone;
	}

	/// <summary>
	/// Stores the predetermined result. Copies pay_out into an eight-entry history and builds the
	/// pre-spin copy. It then loads the board textures, fills the slots, and decides on the voice
	/// and cut-in.
	/// </summary>
	public override void Init(QuestDigest quest, int roulette, int hit, int[] pay_out, int val_up)
	{
		_hitRouletteIdx = hit;
		_valueUpRate = val_up;

		_roulettePayOut = new int[_iconNum];
		_preRoulettePayOut = new int[_iconNum];
		_valueUpRateList = new int[_iconNum];
		for(int i = 0; i < _iconNum; i++)
		{
			_roulettePayOut[i] = 0;
			_preRoulettePayOut[i] = 0;
		}
		if(pay_out != null)
		{
			for(int i = 0; i < pay_out.Length; i++)
			{
				_roulettePayOut[i] = pay_out[i];
				_preRoulettePayOut[i] = _roulettePayOut[i];
			}
		}
		// Example: pay_out[3] = 2 with hit 3 gives a pre-spin count of 1 at slot 3; a count
		// already at 0 stays at 0 instead of going negative.
		if(_hitRouletteIdx < _roulettePayOut.Length)
		{
			_preRoulettePayOut[_hitRouletteIdx] -= 1;
			if(_preRoulettePayOut[_hitRouletteIdx] < 0)
			{
				_preRoulettePayOut[_hitRouletteIdx] = 0;					
			}
		}

		// Each texture is loaded only if the field is still null, so later Init calls reuse the
		// first loaded textures.
		if( _rouletteBoadGold == null ) { _rouletteBoadGold = Resources.Load( "2D/Texture/CasinoRoulette/RouletteGold" ) as Texture2D; }
		if( _rouletteBoadSilver == null ) { _rouletteBoadSilver = Resources.Load( "2D/Texture/CasinoRoulette/RouletteSilver" ) as Texture2D; }
		if( _rouletteBoadBronze == null ) { _rouletteBoadBronze = Resources.Load( "2D/Texture/CasinoRoulette/RouletteBronze" ) as Texture2D; }

		// Without a quest, setReward is skipped and _rouletteRewardList keeps its earlier value,
		// which is null on first use.
		if(quest != null)
		{
			_selectedQuest = quest;
			setReward(roulette, _selectedQuest);
		}

		// A limited or multiplied hit always gets the congratulations voice; Range(0, 100) < 50
		// takes 50 of the 100 values, so half of those spins also get the dealer cut-in.
		if(_rouletteRewardList != null)
		{
			if(_rouletteRewardList[_hitRouletteIdx].limited == true || _valueUpRate >= 2)
			{
				_playCongratulations = true;
				int rand = UnityEngine.Random.Range(0, 100);
				if(rand < 50)
				{
					_isCutIn = true;
				}
			}
		}
		// Skip state is reset per spin so a previous skip does not carry over.
		_isSkip = false;
		_buttonSkip.isEnabled = true;
		_doubleUpEffCnt = 0;
	}

	// Use this for initialization
	public void Start ()
	{
		// Rewinds the sequence to the load step and clears the load flag so isLoadDone reports
		// false until LoadWait finishes.
		_bLoadDone = false;
		_seqRoulette = RouletteSeq.kSeqLoad;
	}

	// 報酬を一覧を取得する.
	private void setReward(int rewardIdx, QuestDigest current)
	{
		// 1, 2 and 3 choose the gold, silver and copper lists and their board texture; any other
		// value leaves the previous list and texture in place.
		if(rewardIdx == 1)
		{
			_rouletteRewardList = current.casino_reward.gold;
			_rouletteBoard.mainTexture = _rouletteBoadGold;
		}
		else if(rewardIdx == 2)
		{
			_rouletteRewardList = current.casino_reward.silver;
			_rouletteBoard.mainTexture = _rouletteBoadSilver;
		}
		else if(rewardIdx == 3)
		{
			_rouletteRewardList = current.casino_reward.copper;
			_rouletteBoard.mainTexture = _rouletteBoadBronze;
		}
		for(int i = 0; i < _iconNum; i++)
		{
			TreasureKind kind = _rouletteRewardList[i].type;
			int id = _rouletteRewardList[i].id;
			int num = _rouletteRewardList[i].val;
			bool limited = _rouletteRewardList[i].limited;
			string getIconName = string.Empty;
			string getIconFileName = string.Empty;
			ItemTreasureBox.GetIconName(kind, id, num, out getIconFileName, out getIconName);

			string str = string.Empty;

			// Label formats: medals show count plus icon name. Renkin, key and koban show count
			// plus 枚. Reinforcement characters show name and job type, with ×count above 1, and
			// stay empty when no reinforce data exists. Anything else shows name with ×count above
			// 1.
			if(kind == TreasureKind.item && id == (int)ItemTable.eTYPE.MEDAL)
			{
				str = num.ToString() + getIconName;
			}
			else if(kind == TreasureKind.item &&
				(	id == (int)ItemTable.eTYPE.RENKIN || 
					id == (int)ItemTable.eTYPE.KEY ||
					id == (int)ItemTable.eTYPE.KOBAN ))
			{
				str = num.ToString() + "枚";
			}
			else if(kind == TreasureKind.chara_rf)
			{
				charaReinParam param = DataManager.chara.getReinforce(id);
				if(param != null)
				{
					str = getIconName + "(" + ItemTreasureBox._jobTypeName[param.jobtype] + ")";
					if(num > 1)
					{
						str = str + "×" + num.ToString();
					}
				}
			}
			else
			{
				str = getIconName;
				if(num > 1)
				{
					str = str + "×" + num.ToString();
				}
			}
			
			_rewardName[i].text = str;
			_rewardIcon[i].spriteName = getIconFileName;
			
			_rewardIcon[i].MakePixelPerfect();

			_rouletteReward[i].spriteName = getIconFileName;
			
			_rouletteReward[i].MakePixelPerfect();
			
			if(limited == true)
			{
				_rewardLimited[i].enabled = true;
				_rouletteLimited[i].enabled = true;
				_rouletteLimitedBoad[i].SetActive(true);
				// A limited reward never won before this spin gets the sparkle effect.
				if((i < _preRoulettePayOut.Length && _preRoulettePayOut[i] == 0) || i >= _preRoulettePayOut.Length)
				{
					if(_rouletteLimitedEff[i].activeSelf == false)
					{
						_rouletteLimitedEff[i].SetActive(true);
					}
				}

				// A limited reward won before this spin is darkened and its badge pulse tween
				// stopped.
				if(i < _preRoulettePayOut.Length && _preRoulettePayOut[i] > 0)
				{
					_rouletteReward[i].color = new Color(0.2f, 0.2f, 0.2f, 1f);
					_rouletteLimited[i].color = new Color(0.2f, 0.2f, 0.2f, 1f);
					_rewardBase[i].color = new Color(0.5f, 0.5f, 0.5f, 1f);
					_rewardLimited[i].color = new Color(0.5f, 0.5f, 0.5f, 1f);
					_rewardLimited[i].GetComponent<TweenScale>().enabled = false;
					_rouletteRewardTex[i].GetComponent<UITexture>().color = new Color(0.2f, 0.2f, 0.2f, 1f);
				}
			}
			else
			{
				// Slot objects are reused between spins, so non-limited slots explicitly reset the
				// badges and colors a previous limited reward may have changed.
				_rewardLimited[i].enabled = false;
				_rouletteLimited[i].enabled = false;
				_rouletteLimitedBoad[i].SetActive(false);
				_rewardLimited[i].color = new Color(1f, 1f, 1f, 1f);
				_rouletteReward[i].color = new Color(1f, 1f, 1f, 1f);
				_rouletteLimited[i].color = new Color(1f, 1f, 1f, 1f);
				_rewardBase[i].color = new Color(1f, 1f, 1f, 1f);
				_rouletteRewardTex[i].GetComponent<UITexture>().color = new Color(1f, 1f, 1f, 1f);
			}
		}
		
		// Multiplier marks are chosen here. Above 1, the hit slot shows a mark and every other
		// non-limited slot gets one with a 20% chance. At exactly 1, the hit's mark is hidden and
		// decoys are placed as described below. At 0, the marks are left as they are.
		if(_rouletteUp[_hitRouletteIdx] != null)
		{
			if(_valueUpRate > 1)
			{
				_rouletteUp[_hitRouletteIdx].SetActive(true);
				for(int i = 0; i < _iconNum; i++)
				{
					if(_rouletteRewardList[i].limited == false && _rouletteUp[i].activeSelf == false)
					{
						int rand = UnityEngine.Random.Range(0, 100);
						if(rand < 20)
						{
							_rouletteUp[i].SetActive(true);
						}
					}
				}
			}
			else if(_valueUpRate != 0)
			{
				_rouletteUp[_hitRouletteIdx].SetActive(false);
				// With a multiplier of 1, the hit slot's mark is hidden and, if another non-limited
				// slot exists, one of them shows a decoy mark.
				bool hasDecoy = false;
				for(int i = 0; i < _iconNum; i++)
				{
					hasDecoy |= _rouletteRewardList[i].limited == false && i != _hitRouletteIdx;
				}
				// Draws random slots 0 to 7 until one is non-limited and not the hit; hasDecoy
				// guarantees such a slot exists, so the loop ends.
				while(hasDecoy)
				{
					int rand = UnityEngine.Random.Range(0, 8);
					if(_rouletteRewardList[rand].limited == false && rand != _hitRouletteIdx)
					{
						_rouletteUp[rand].SetActive(true);
						break;
					}
				}
				for(int i = 0; i < _iconNum; i++)
				{
					if(_rouletteRewardList[i].limited == false && _rouletteUp[i].activeSelf == false && i != _hitRouletteIdx)
					{
						int rand = UnityEngine.Random.Range(0, 100);
						if(rand < 20)
						{
							_rouletteUp[i].SetActive(true);
						}
					}
				}
			}
		}
	}
	
	private void OnEnable()
	{
		// FingerGestures events are static, so handlers are attached only while enabled and must
		// be detached in OnDisable with the same methods.
		FingerGestures.OnFingerDragBegin += CasinoRoulette_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += CasinoRoulette_OnFingerDragMove;
	}

	private void OnDisable()
	{
		FingerGestures.OnFingerDragBegin -= CasinoRoulette_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= CasinoRoulette_OnFingerDragMove;
	}

	// フリック開始
	void CasinoRoulette_OnFingerDragBegin (int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		// 表示されていない場合はFalse.
		if(_CasinoBoad.activeSelf == false || (int)_seqRoulette <= (int)RouletteSeq.kSeqLoadWait)
		{
			// Drags are ignored while the board is hidden or while the sequence is still in a load
			// step.
			_enableFlick = false;
			return;
		}
		
		// The collider hit by the UI camera decides the flick side; its name must match a slide
		// board object name, and any other collider cancels the flick.
		RaycastHit hit = UICamera.lastHit;
		if(hit.collider == null)
		{
			_enableFlick = false;
			return;
		}
		if(hit.collider.name == "SlideRight")
		{
			_enableFlick = true;
			_startFlickSide = FlickSide.SlideRight;
			_flickStartPos = fingerPos;
		}
		else if(hit.collider.name == "SlideLeft")
		{
			_enableFlick = true;
			_startFlickSide = FlickSide.SlideLeft;
			_flickStartPos = fingerPos;
		}
		else if(hit.collider.name == "SlideTop")
		{
			_enableFlick = true;
			_startFlickSide = FlickSide.SlideTop;
			_flickStartPos = fingerPos;
		}
		else if(hit.collider.name == "SlideBottom")
		{
			_enableFlick = true;
			_startFlickSide = FlickSide.SlideBottom;
			_flickStartPos = fingerPos;
		}
		else
		{
			_enableFlick = false;
			return;
		}
		
	}

	// フリック移動
	void CasinoRoulette_OnFingerDragMove (int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		// _enableFlick is true only after a drag began on a slide board, and is cleared once a
		// speed has been computed.
		if(_enableFlick == false)
		{
			return;
		}
		// Displacement is measured from the drag's starting point, not per-move delta, so slow
		// drags also accumulate past the threshold.
		float direction_x = fingerPos.x - _flickStartPos.x;
		float direction_y = fingerPos.y - _flickStartPos.y;
		// Top and bottom boards react only to horizontal motion of more than 10 pixels, left and
		// right boards only to vertical motion; motion on the other axis is ignored and checking
		// continues.
		if(Mathf.Abs(direction_x) > _reduceSpeedRateMin)
		{
			if(_startFlickSide == FlickSide.SlideTop || _startFlickSide == FlickSide.SlideBottom)
			{
				calcFirstSpeed((int)direction_x, (int)direction_y);
				_enableFlick = false;
				return;
			}
		}
		if(Mathf.Abs(direction_y) > _reduceSpeedRateMin)
		{
			if(_startFlickSide == FlickSide.SlideRight || _startFlickSide == FlickSide.SlideLeft)
			{
				calcFirstSpeed((int)direction_x, (int)direction_y);
				_enableFlick = false;
				return;
			}
		}
	}


	// フリックによる初速を求める
	private void calcFirstSpeed(int direction_x, int direction_y)
	{
		// Only the first flick counts; once a speed is set, later flicks return immediately.
		if(_startSpeed > 0f)
		{
			return;
		}
		// The expected directions are bottom to the left, top to the right, right downward and
		// left upward. A flick against them leaves the speed 0, which the tier step below still
		// turns into 120.
		if(_startFlickSide == FlickSide.SlideBottom && direction_x < 0)
		{
			_startSpeed = Mathf.Abs(direction_x) * _reduceSpeedRateMin;
			_reduceSpeedRate = Mathf.Abs(direction_x);
		}
		else if(_startFlickSide == FlickSide.SlideTop && direction_x > 0)
		{
			_startSpeed = Mathf.Abs(direction_x) * _reduceSpeedRateMin;
			_reduceSpeedRate = Mathf.Abs(direction_x);
		}
		else if(_startFlickSide == FlickSide.SlideRight && direction_y < 0)
		{
			_startSpeed = Mathf.Abs(direction_y) * _reduceSpeedRateMin;
			_reduceSpeedRate = Mathf.Abs(direction_y);
		}
		else if(_startFlickSide == FlickSide.SlideLeft && direction_y > 0)
		{
			_startSpeed = Mathf.Abs(direction_y) * _reduceSpeedRateMin;
			_reduceSpeedRate = Mathf.Abs(direction_y);
		}
		
		// Example: a 30-pixel flick gives 300 and a rate of 30, clamped to 15.
		if(_reduceSpeedRate > _reduceSpeedRateMax)
		{
			_reduceSpeedRate = _reduceSpeedRateMax;
		}
		else if(_reduceSpeedRate <= _reduceSpeedRateMin)
		{
			_reduceSpeedRate = _reduceSpeedRateMin;
		}
		// Tiering: 600 becomes 720, 400 becomes 540, 300 becomes 360, and anything below 240
		// (including 0) becomes 120.
		if(_startSpeed >= _firstSpeedMiddle)
		{
			_startSpeed = _firstSpeedMax;
		}
		else if(_startSpeed >= _firstSpeedLow)
		{
			_startSpeed = _firstSpeedMiddle;
		}
		else if(_startSpeed >= 240f)
		{
			_startSpeed = _firstSpeedLow;
		}
		else
		{
			_startSpeed = _firstSpeedMin;
		}
		_nowSpeed = _startSpeed;
	}
	
	// 報酬枠のアクティブ化とルーレット位置を取得.
	private void setActiveReward()
	{
		// Runs every frame before the state switch. It highlights the slot under the pointer with
		// the active frame sprite and 1.05 scale, and resets all other slots.
		int idx = getRouletteIdx();
		_preRouletteIdx = _rouletteIdx;
		for(int i = 0; i < _iconNum; i++)
		{
			if(i == idx)
			{
				_rewardArrow[i].gameObject.SetActive(true);
				if(_rouletteRewardList != null && _rouletteRewardList[i].limited == true)
				{
					_rewardBase[i].spriteName = "ItemFrameBActive";
				}
				else
				{
					_rewardBase[i].spriteName = "ItemFrameActive";
				}
				Vector3 vec = _rewardList[i].transform.localScale;
				vec.x = 1.05f;
				vec.y = 1.05f;
				vec.z = 1f;
				_rewardList[i].transform.localScale = vec;
				_rouletteIdx = idx;
			}
			else
			{
				_rewardArrow[i].gameObject.SetActive(false);
				if(_rouletteRewardList != null && _rouletteRewardList[i].limited == true)
				{
					_rewardBase[i].spriteName = "ItemFrameB";
				}
				else
				{
					_rewardBase[i].spriteName = "ItemFrame";
				}
				Vector3 vec = _rewardList[i].transform.localScale;
				vec.x = 1f;
				vec.y = 1f;
				vec.z = 1f;
				_rewardList[i].transform.localScale = vec;
			}
		}
	}
	
	// ルーレットのアイコン位置を発見.
	private int getRouletteIdx()
	{
		int idx = 0;
		// Slot k is centered at (8 − k) × 45 degrees, wrapping to 0. Example: z = 100 gives div 2
		// and remainder 10, so index 8 − 2 = 6. z = 120 gives remainder 30, so index 7 − 2 = 5.
		int div = (int)(_RouletteRoot.transform.localRotation.eulerAngles.z / 45f);
		float angle = _RouletteRoot.transform.localRotation.eulerAngles.z % 45f;
		if(angle >= _rouletteDivisionAngle * 4)
		{
			idx = _iconNum - div - 1;
		}
		else if(angle < _rouletteDivisionAngle * 4)
		{
			idx = _iconNum - div - 1 + 1;
		}
		// z just above 0 gives 8 − 0 = 8, which wraps to slot 0.
		if(idx >= 8)
		{
			idx = 0;
		}
		if(idx < 0)
		{
			idx = 0;
		}
		else if(idx >= 8)
		{
			idx = 0;
		}
		return idx;
	}
	
	// Update is called once per frame
	public void Update ()
	{
		float timeDt = Time.deltaTime;
		// Must precede the switch so _preRouletteIdx and _rouletteIdx reflect this frame's
		// rotation when compared after it.
		setActiveReward();

		switch (_seqRoulette) {
		case RouletteSeq.kSeqLoad: {					// カジノロード.
			// Both voice clips are requested once here; LoadWait polls until both are available.
			AssetBundleManager.Get().LoadRequest( typeof(AudioClip), "Bundle/Voice", _rareVoice );
			AssetBundleManager.Get().LoadRequest( typeof(AudioClip), "Bundle/Voice", _congVoice );
			_seqRoulette = RouletteSeq.kSeqLoadWait;
		} break;
		case RouletteSeq.kSeqLoadWait: {				// カジノロード待ち.
			_fTimer += timeDt;
			if(_rareInfoDealer == null)
			{
				_rareInfoDealer = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_RouletteMessage_Dealer") as GameObject);
				_rareInfoDealer.SetActive(false);
			}
			
			// isLoadingAssets stays true only when both clips were found, and the step also waits
			// at least 2 seconds before showing the flick boards.
			bool isLoadingAssets = true;
			AudioClip clip = AssetBundleManager.Get().GetObject( typeof(AudioClip), _rareVoice ) as AudioClip;
			AudioClip clip2 = AssetBundleManager.Get().GetObject( typeof(AudioClip), _congVoice ) as AudioClip;
			if( clip == null || clip2 == null )
			{
				isLoadingAssets = false;				
			}
			if( _fTimer > 2.0f && isLoadingAssets )
			{
				_RotationArrow.SetActive(true);
				for(int i = 0; i < 4; i++)
				{
					_slideBoad[i].SetActive(true);
				}
				_bLoadDone = true;
				_fTimer = 0;
				_modeCnt = 0;
				_seqRoulette = RouletteSeq.kSeqStartWait;
			}
			_modeCnt++;
		} break;
		
		case RouletteSeq.kSeqStartWait: {				// 始動待ち.
			_fTimer += timeDt;
			// After 5 seconds, or on skip, the wheel starts by itself at the middle speed of 540.
			if(_fTimer > 5.0f || _isSkip == true)
			{
				_startSpeed = _firstSpeedMiddle;
			}
			bool isPlay = false;
			for(int i = 0; i < _iconNum; i++)
			{
				// Each inactive mark animation is restarted, but only during the first 4 frames in
				// which any restart happened.
				if(_rouletteUp[i].animation.isPlaying == false && _rouletteUp[i].activeSelf == true && _doubleUpEffCnt < 4)
				{
					_rouletteUp[i].animation.Play();
					isPlay = true;
				}
			}
			if(isPlay == true)
			{
				_doubleUpEffCnt++;
			}
			// Any speed set by a flick or the timeout starts the spin; the stop slot is chosen
			// now, from the final speed.
			if((int)_startSpeed > 0)
			{
				_fTimer = 0;
				_modeCnt = 0;
				_slideNum = 0;
				setStopIdx();
				_RouletteStartEffect.SetActive(true);
				_RotationArrow.SetActive(false);
				for(int i = 0; i < _slideBoad.Length; i++)
				{
					_slideBoad[i].SetActive(false);
				}
				for(int i = 0; i < _iconNum; i++)
				{
					if(_rouletteUp[i].animation.isPlaying == true && _rouletteUp[i].activeSelf == true)
					{
						_rouletteDoubleUpEff[i].enabled = false;
					}
				}
				
				_seqRoulette = RouletteSeq.kSeqRoulette;
			}
			if(_RotationArrow.animation.isPlaying == false)
			{
				_RotationArrow.animation.Play();
			}
			
			_modeCnt++;
		} break;
		
		case RouletteSeq.kSeqRoulette: {				// ルーレットを回す.
			_fTimer += timeDt;
			
			// Deceleration begins only after enough slot changes and when the pointer is on
			// _stopIdx, giving a run-out distance before the hit.
			if(checkStopStart() && _stopIdx == getRouletteIdx())
			{
				_fTimer = 0;
				_modeCnt = 0;
				_slideNum = 0;
				_seqRoulette = RouletteSeq.kSeqStopWait;
				_RouletteStartEffect.SetActive(false);
			}
			else if(_isSkip == true)
			{
				_fTimer = 0;
				_modeCnt = 0;
				_slideNum = 0;
				_seqRoulette = RouletteSeq.kSeqStopWait;
				_RouletteStartEffect.SetActive(false);
			}
			
			// A fixed step per frame, not scaled by deltaTime: at 540 the wheel turns 17.82
			// degrees each frame.
			_RouletteRoot.transform.Rotate(Vector3.forward, -_startSpeed * 0.033f);
			
			_modeCnt++;
		} break;
		
		case RouletteSeq.kSeqStopWait: {				// ストップまで回りつづける.
			_fTimer += timeDt;
			
			// The rate is raised first and then capped, so the cap applies in the same frame.
			calcReduceRate();
			clipReduceRate();
			
			float cutInTime = getCutInTime();
			// The skip button disappears 0.1 before the cut-in rate; at 540 that is from a rate of
			// 0.82.
			if(_buttonSkip.isEnabled == true && _nowReduceRate > cutInTime-0.1)
			{
				_buttonSkip.gameObject.SetActive(false);
			}
			// The cut-in starts once, when the rate first passes the tier threshold, and never
			// during a skip.
			if(_rouletteRewardList != null && _isCutIn == true && _isSkip == false)
			{
				if(_rouletteRewardList[_hitRouletteIdx].limited == true || _valueUpRate >= 2)
				{
					if(_nowReduceRate > cutInTime)
					{
						_cutInEffectType = CasinoManager_Roulette.CutInEffectType.Dealer;
						SetRareItemInfo();
						_isCutIn = false;
					}
				}
			}
			if(_cutInEffectType == CasinoManager_Roulette.CutInEffectType.Dealer && _playVoice == true)
			{
				// The rare voice waits until the dealer animation is at least 0.3 seconds in, then
				// plays once.
				AnimationState animState = _rareInfoDealer.animation["Panel_RouletteMessage_Dealer"];
				if(animState.time >= 0.3f)
				{
					SoundManager.GetSePlayer().PlayVoice( _rareVoice, Vector3.zero, 1.0f );
					_playVoice = false;
				}
			}
			if(_rouletteRewardList != null)
			{
				if(_rouletteRewardList[_hitRouletteIdx].limited == true || _valueUpRate >= 2)
				{
					// During the first second after settling, the limited GET effects turn on one
					// by one.
					if(_fEndTime != 0f && _fTimer-_fEndTime < 1f)
					{
						// Ten per second: 0.35 seconds after settling gives index 3, and at 0.8
						// seconds and later the index is capped at 7.
						int _ltdgcnt = (int)((_fTimer-_fEndTime)*_reduceSpeedRateMin);
						if(_ltdgcnt >= 8)
						{
							_ltdgcnt = 7;
						}
						if(_rouletteLimitedGetEff[_ltdgcnt].activeSelf == false)
						{
							_rouletteLimitedGetEff[_ltdgcnt].SetActive(true);
						}
					}
				}
			}
			
			// Two seconds after settling, the reward step begins; until then the wheel stays where
			// compPosition accepted it.
			if(_fEndTime != 0f && _fTimer-_fEndTime > 2.0f)
			{
				_modeCnt = 0;
				_seqRoulette = RouletteSeq.kSeqRewardGetStart;				
			}
			else if(isStopOK() == false)
			{
				// Rotation continues at (1 − rate) of the start speed. The wheel keeps moving
				// while stopping is not yet allowed, while the pointer is off the hit slot, or
				// while compPosition rejects the angle.
				_RouletteRoot.transform.Rotate(Vector3.forward, -_startSpeed * (1f - _nowReduceRate) * timeDt);
			}
			else if(isStopOK() == true && _hitRouletteIdx != getRouletteIdx())
			{
				_RouletteRoot.transform.Rotate(Vector3.forward, -_startSpeed * (1f - _nowReduceRate) * timeDt);
			}
			else if(isStopOK() == true)
			{
				if(compPosition(_RouletteRoot.transform.localRotation.eulerAngles.z) == false)
				{
					_RouletteRoot.transform.Rotate(Vector3.forward, -_startSpeed * (1f - _nowReduceRate) * timeDt);
				}
				else if(_hitRouletteIdx == getRouletteIdx())
				{
					if(compPosition(_RouletteRoot.transform.localRotation.eulerAngles.z) == true && isStopOK() == true)
					{
						// Reverses the fade that OnClickSkip started, now that the wheel has
						// settled.
						if(_isSkip == true)
						{
							_pageFader.Play(false);
						}
						// The arrow bounce stops only when it is back at its tween's start
						// position.
						if(_rouletteArrow.activeSelf == true && _rouletteArrow.GetComponent<TweenPosition>().enabled == true)
						{
							if((int)_rouletteArrow.transform.localPosition.y == (int)(_rouletteArrow.GetComponent<TweenPosition>().from.y))
							{
								_rouletteArrow.GetComponent<TweenPosition>().enabled = false;
							}
						}
						if(_BoadEffect.activeSelf == false)
						{
							SoundManager.GetSePlayer().PlaySE( "SE_ROULETTE_STOP" );
							_BoadEffect.SetActive(true);
							
							// Runs once, on the first settled frame. The board effect is turned by
							// the remainder to line up with the slot: a remainder of 10 turns it
							// +10, a remainder of 30 turns it −(45 − 30) = −15.
							float div = _RouletteRoot.transform.localRotation.eulerAngles.z % 45f;
							if((int)div != 0)
							{
								int fix = 1;
								float fix2 = 0f;
								if(div < _rouletteDivisionAngle * 4)
								{
									fix = 1;
									fix2 = div;
								}
								else
								{
									fix = -1;
									fix2 = _rouletteDivisionAngle * _rouletteDivisionNum - div;
								}
								float rota = fix*fix2;
								_BoadEffect.transform.Rotate(new Vector3(0f, 0f, rota));
							}
							// Marks the settle time for the GET sweep and the 2-second exit.
							_fEndTime = _fTimer;
						}
						else
						{
							if(_BoadEffect.animation.isPlaying == false)
							{
								_BoadEffect.animation.Play();
							}
							if(_rewardFrameEff[_hitRouletteIdx].animation.isPlaying == false)
							{
								_rewardFrameEff[_hitRouletteIdx].animation.Play();
							}
							// The congratulations voice plays once, on the second settled frame,
							// and the start effect is shown again with it.
							if(_playCongratulations == true)
							{
								SoundManager.GetSePlayer().PlayVoice( _congVoice, Vector3.zero, 1.0f );
								_playCongratulations = false;
								if(_RouletteStartEffect.activeSelf == false)
								{
									_RouletteStartEffect.SetActive(true);
								}
							}
						}
						if(_rewardFrameEff[_hitRouletteIdx].activeSelf == false)
						{
							_rewardFrameEff[_hitRouletteIdx].SetActive(true);
						}
					}
				}
			}
			_modeCnt++;
		} break;
		
		case RouletteSeq.kSeqRewardGetStart: {				// 報酬演出開始.
			if(_BoadEffect.activeSelf == true)
			{
				_BoadEffect.SetActive(false);
			}
			if(_rewardFrameEff[_hitRouletteIdx].activeSelf == true)
			{
				_rewardFrameEff[_hitRouletteIdx].SetActive(false);
			}
			ItemDetail item = new ItemDetail();
			if(_rouletteRewardList != null)
			{
				item.id = _rouletteRewardList[_hitRouletteIdx].id;
				item.type = _rouletteRewardList[_hitRouletteIdx].type;
				item.val = _rouletteRewardList[_hitRouletteIdx].val;
				// A multiplier of 0 leaves the count unchanged; otherwise 100 with a multiplier of
				// 3 gives 300.
				if(_valueUpRate != 0)
				{
					item.val = item.val*_valueUpRate;
				}
			}
			// ShowRewardGetDialog switches the sequence to RewardGet, so this step runs only once.
			ShowRewardGetDialog(item);
			_modeCnt++;
		} break;
		case RouletteSeq.kSeqRewardGet: {				// 報酬演出
			// Ends when the item-get panel reports its effect has finished.
			if(_itemGetEffect.IsEffectEnd() == true)
			{
				_seqRoulette = RouletteSeq.kSeqEnd;
			}
		} break;
		
		case RouletteSeq.kSeqEnd: {				// スキャン終了.
			_bEndFlag = true;
		} break;
		}

		// One tick sound per slot passed, silent while skipping; the same change drives _slideNum.
		if(_preRouletteIdx != _rouletteIdx)
		{
			if(_isSkip == false)
			{
				SoundManager.GetSePlayer().PlaySE( "SE_ROULETTE_RUN" );
			}
			_slideNum++;
		}

		if(_MagicCircle.animation.isPlaying == false)
		{
			_MagicCircle.animation.Play();
		}
		// The magic circle turns at 15 degrees per second, using the rate maximum as its speed.
		_MagicCircle.transform.Rotate(new Vector3(0, 0, (float)_reduceSpeedRateMax * timeDt));
		// The dealer panel is hidden as soon as its animation stops playing.
		if(_rareInfoDealer != null && _rareInfoDealer.animation.isPlaying == false)
		{
			_rareInfoDealer.SetActive(false);
		}
		_seqCount++;
	}


	/**	位置チェック
	 *	@param pos_z	チェックするルーレットのZ回転角度
	 *	@return 角度が停止位置に合っていればtrue
	 *	円形なので45度ごとの区画と余りを計算して、目的の停止位置と合っているかを調べる
	 */
	private bool compPosition(float pos_z)
	{
		bool isOk = false;
		
		// Integer remainder and quotient of the angle within 45-degree slots.
		int rouRemain45 = (int)(pos_z % 45);
		int rouDiv = (int)(pos_z / 45);
		bool isOk1 = false;
		// Rejects remainders 20 to 24, the band around the slot boundary at 22.5 where the pointer
		// index changes.
		isOk1 = ((rouRemain45 >= 0 && rouRemain45 < 20) || (rouRemain45 > 24 && rouRemain45 < 45));
		// This comes out 0 when the remainder is below 22.5 and 1 above it. With div ≠ 0, index 8
		// − div gives 0 and index 7 − div gives −1, raised to 1. With div 0, the two special cases
		// give the same result.
		int rouHosei = (getRouletteIdx()-(_rouletteDivisionNum-rouDiv));
		if(rouDiv == 0)
		{
			if(getRouletteIdx() == 0)
			{
				rouHosei = 0;
			}
			else if(getRouletteIdx() == 7)
			{
				rouHosei = 1;
			}
		}
		else
		{
			if(rouHosei < 0)
			{
				rouHosei = 1;
			}
		}
		// Accepts only the chosen half and the exact integer degree picked by setStopIdx.
		bool isOk2 = isOk1 && _stopDivision == rouHosei && rouRemain45 == _stopAngle;
		// While skipping, any position outside the boundary band is accepted.
		if(_isSkip == true)
		{
			isOk2 = isOk1;
		}

		if(isOk2 == true)
		{
			int plusMinus = 0;
			if(_stopDivision == 0)
			{
				plusMinus = -1;
			}
			else
			{
				plusMinus = 1;
			}
			float angle = 0f;
			angle = _RouletteRoot.transform.localRotation.z + _stopAngle * plusMinus;
			_RouletteRoot.transform.localRotation.Set(0, 0, angle, 0);
			
			isOk = true;		// 合格.
		}
		
		return isOk;
	}
	
	// ストップのIdxを求める.
	private void setStopIdx()
	{
		// Range with integer bounds excludes the upper bound, so division is 0 or 1, and the angle
		// is 25 to 44 or 0 to 19.
		_stopDivision = UnityEngine.Random.Range(0, 2);
		if(_stopDivision == 1)
		{
			_stopAngle = UnityEngine.Random.Range(25, 45);
		}
		else
		{
			_stopAngle = UnityEngine.Random.Range(0, 20);
		}
		
		// The offset from the hit depends on the speed tier. Example: hit 5 at speed 540 with
		// division 1 gives 11, which wraps to 3.
		if(_startSpeed >= _firstSpeedMax)
		{
			if(_stopDivision == 0)
			{
				_stopIdx = _hitRouletteIdx + 1;
			}
			else
			{
				_stopIdx = _hitRouletteIdx + 2;
			}
		}
		else if(_startSpeed >= _firstSpeedMiddle)
		{
			if(_stopDivision == 0)
			{
				_stopIdx = _hitRouletteIdx + 5;
			}
			else
			{
				_stopIdx = _hitRouletteIdx + 6;
			}
		}
		else if(_startSpeed >= _firstSpeedLow)
		{
			if(_stopDivision == 0)
			{
				_stopIdx = _hitRouletteIdx + 6;
			}
			else
			{
				_stopIdx = _hitRouletteIdx + 7;
			}
		}
		else if(_startSpeed >= _firstSpeedMin)
		{
			if(_stopDivision == 0)
			{
				_stopIdx = _hitRouletteIdx + 3;
			}
			else
			{
				_stopIdx = _hitRouletteIdx + 3;
			}
		}
		// The largest offset is 7, so a single subtraction keeps the index within 0 to 7.
		if(_stopIdx >= _iconNum)
		{
			_stopIdx = _stopIdx - _iconNum;
		}
	}
	
	// ストップ判定を取る.
	private bool checkStopStart()
	{
		bool isOk = false;
		
		// Comparisons are strict. A speed of 720 therefore passes on the second test after more
		// than 10 slot changes, 540 on the third, and 360 and 120 on the fourth after more than 8.
		if(_startSpeed > _firstSpeedMax && _slideNum > 20)
		{
			isOk = true;
		}
		else if(_startSpeed > _firstSpeedMiddle && _slideNum > 10)
		{
			isOk = true;
		}
		else if(_startSpeed > _firstSpeedLow && _slideNum > 10)
		{
			isOk = true;
		}
		else if(_startSpeed >= _firstSpeedMin && _slideNum > 8)
		{
			isOk = true;
		}
		else if(_isSkip == true)
		{
			isOk = true;
		}
		return isOk;
	}
	
	// 減速率を計算.
	private void calcReduceRate()
	{
		// Raises the reduction rate per second in stages that depend on speed. At 720 it takes 0.8
		// seconds to reach 0.4, then 2.8 seconds to reach 0.8. While skipping the rate stays at
		// 0.1, so the wheel runs at 648 degrees per second until it settles.
		float timeDt = Time.deltaTime;
		if(_isSkip == true)
		{
			_startSpeed = _firstSpeedMax;
			_nowReduceRate = 0.1f;
		}
		else if(_startSpeed >= _firstSpeedMax-1f)
		{
			if(_nowReduceRate < 0.4f)
			{
				_nowReduceRate += timeDt*0.5f;
			}
			else if(_nowReduceRate < 0.8f)
			{
				_nowReduceRate += timeDt*(1/7f);
			}
			else if(_nowReduceRate < 0.9f)
			{
				_nowReduceRate += timeDt*(1/15f);
			}
			else
			{
				_nowReduceRate += timeDt*(1/100f);
			}
		}
		else if(_startSpeed >= _firstSpeedMiddle-1f)
		{
			if(_nowReduceRate < 0.4f)
			{
				_nowReduceRate += timeDt*(1/4f);
			}
			else if(_nowReduceRate < 0.8f)
			{
				_nowReduceRate += timeDt*(1/9f);
			}
			else
			{
				_nowReduceRate += timeDt*(1/40f);
			}
		}
		else if(_startSpeed >= _firstSpeedLow-1f)
		{
			if(_nowReduceRate < 0.4f)
			{
				_nowReduceRate += timeDt*(1/8f);
			}
			else
			{
				_nowReduceRate += timeDt*(1/20f);
			}
		}
		else if(_startSpeed >= _firstSpeedMin-1f)
		{
			_nowReduceRate += timeDt*(1/10f);
		}
	}
	
	// 当たり前後の調整
	private void clipReduceRate()
	{
		// Off the hit slot the cap is lower, so the wheel keeps enough speed to reach the hit. At
		// 720 the minimum is 3% of 720, or 21.6 degrees per second.
		if(_hitRouletteIdx != getRouletteIdx())
		{
			if(_startSpeed >= _firstSpeedMax-1f)
			{
				if(_nowReduceRate > 0.97f)
				{
					_nowReduceRate = 0.97f;
				}
			}
			else if(_startSpeed >= _firstSpeedMiddle-1f)
			{
				if(_nowReduceRate > 0.95f)
				{
					_nowReduceRate = 0.95f;
				}
			}
			else if(_startSpeed >= _firstSpeedLow-1f)
			{
				if(_nowReduceRate > 0.93f)
				{
					_nowReduceRate = 0.93f;
				}
			}
			else if(_startSpeed >= _firstSpeedMin-1f)
			{
				if(_nowReduceRate > 0.8f)
				{
					_nowReduceRate = 0.8f;
				}
			}
		}
		else
		{
			if(_startSpeed >= _firstSpeedMax-1f)
			{
				if(_nowReduceRate > 0.98f)
				{
					_nowReduceRate = 0.98f;
				}
			}
			else if(_startSpeed >= _firstSpeedMiddle-1f)
			{
				if(_nowReduceRate > 0.95f)
				{
					_nowReduceRate = 0.95f;
				}
			}
			else if(_startSpeed >= _firstSpeedLow-1f)
			{
				if(_nowReduceRate > 0.95f)
				{
					_nowReduceRate = 0.95f;
				}
			}
			else if(_startSpeed >= _firstSpeedMin-1f)
			{
				if(_nowReduceRate > 0.9f)
				{
					_nowReduceRate = 0.9f;
				}
			}
		}
		// No tier may reach 1, so at least 1% of the start speed always remains.
		if(_nowReduceRate > 0.99f)
		{
			_nowReduceRate = 0.99f;
		}
	}
	
	// 報酬ダイアログ.
	private void ShowRewardGetDialog(ItemDetail item)
	{
		// The state changes before the panel is built, so the RewardGetStart step is not repeated.
		_seqRoulette = RouletteSeq.kSeqRewardGet;
		
		CreateItemGetEffect();
		
		_itemGetEffect.InitEffect(item, "报酬已经发放到了礼盒中！");
		_itemGetEffect.SetEffect();
	}
	
	protected void CreateItemGetEffect()
	{
		// The panel is created on first use and reused afterwards.
		if( _itemGetEffect != null ) {
			return;
		}
		GameObject newObj = NGUITools.AddChild(_nullGetReward, Resources.Load("2D/Prefab/Map/Panel_GetItem") as GameObject);
		newObj.name = "Panel_GetItem";
		
		_itemGetEffect = newObj.GetComponent<PanelGetItem>();
	}

	// 報酬出現演出
	private void SetRareItemInfo()
	{
		if(_cutInEffectType == CasinoManager_Roulette.CutInEffectType.Dealer)
		{
			// LoadWait normally creates the panel already, so this usually reactivates it and
			// rewinds its clip to time 0 before playing.
			if(_rareInfoDealer == null)
			{
				_rareInfoDealer = NGUITools.AddChild(_nullRareInfo, Resources.Load("2D/Prefab/Lottery/Panel_RouletteMessage_Dealer") as GameObject);
			}
			else
			{
				_rareInfoDealer.SetActive(true);
				_rareInfoDealer.SampleAnimation(_rareInfoDealer.animation.clip, 0f);
			}
			_rareInfoDealer.animation.Play();
		}
		
		// Tells Update to play the rare voice once the dealer animation is 0.3 seconds in.
		_playVoice = true;
	}
	
	// ストップOKか.
	private bool isStopOK()
	{
		bool isOk = false;
		// Rate thresholds at which the wheel may settle: 0.93, 0.9, 0.8 and 0.5 by tier, each
		// below that tier's cap in clipReduceRate.
		if(_startSpeed >= _firstSpeedMax-1f)
		{
			if(_nowReduceRate >= 0.93)
			{
				isOk = true;
			}
		}
		else if(_startSpeed >= _firstSpeedMiddle-1f)
		{
			if(_nowReduceRate >= 0.9)
			{
				isOk = true;
			}
		}
		else if(_startSpeed >= _firstSpeedLow-1f)
		{
			if(_nowReduceRate >= 0.8)
			{
				isOk = true;
			}
		}
		else if(_startSpeed >= _firstSpeedMin-1f)
		{
			if(_nowReduceRate >= 0.5)
			{
				isOk = true;
			}
		}
	
		// Skipping allows a stop at any rate.
		if(_isSkip == true)
		{
			isOk = true;
		}
		
		return isOk;
	}

	// 演出を出すまでの時間を求める.
	private float getCutInTime()
	{
		float cutInTime = 0f;
		
		// Unlike the other helpers, these tiers use exact thresholds with no −1 tolerance; the
		// result is a reduction rate, not a time.
		if(_startSpeed >= _firstSpeedMax)
		{
			cutInTime = 0.95f;
		}
		else if(_startSpeed >= _firstSpeedMiddle)
		{
			cutInTime = 0.92f;
		}
		else if(_startSpeed >= _firstSpeedLow)
		{
			cutInTime = 0.85f;
		}
		else if(_startSpeed >= _firstSpeedMin)
		{
			cutInTime = 0.62f;
		}
		else
		{
			cutInTime = 0.5f;
		}	
		return cutInTime;
	}
	
	// クリックスキップ
	private void OnClickSkip()
	{
		// Only starts the fade, disables the button and plays a sound; skipping takes effect once
		// endFade sets _isSkip.
		if(_pageFader != null)
		{
			_pageFader.Play(true);
		}
		_buttonSkip.isEnabled = false;
		
		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );
	}
	
	private void endFade()
	{
		// From here on, every skip branch in Update and the stop helpers is active.
		_isSkip = true;
	}
}
