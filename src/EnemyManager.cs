/*
 * Runs the enemy side of a battle as a state machine over the enemy wave list from
 * BattleDataManager. StartGenerate resets per-enemy flags and enters Battle. Update then moves
 * each wave through asset loading, the wave-bonus and info panels, and a pause, into Generate.
 * FixedUpdate calls GenerateEnemy each tick until the wave is fully emitted, then returns to
 * Battle or ends in Empty. The mode, the wave and enemy cursors, _lastEmitTime and the per-wave
 * asset lists are shared across these methods, and RequestAssetBundle must run before the first
 * wave so the load and release lists exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
	/// <summary>
	/// One warning sign slot: _time is the battle time at which the sign is taken down (-1 or 0
	/// means it is not scheduled), and _flag chooses between freezing its "enemy_sign" animation at
	/// 0.5s (true) and hiding the object (false).
	/// </summary>
	[Serializable]
	public class sWarningWork
	{
		public float _time;

		public bool _flag;

		public GameObject _obj;
	}

	public GameObject[] _warningObj;

	/// <summary>
	/// Drives Update and FixedUpdate; Standby does nothing until StartGenerate or
	/// ExecEnemyWait(false) changes it.
	/// </summary>
	private EnemyManager.eMode _mode;

	/// <summary>
	/// Battle time of the last emission or wave start; every wait in GenerateEnemy is measured from
	/// here.
	/// </summary>
	private float _lastEmitTime;

	/// <summary>
	/// Raid boss HP captured in StartGenerate, against which SetRaidHp computes damage.
	/// </summary>
	private MemShuffle.ParamS_int _raidHP = new MemShuffle.ParamS_int(0);

	/// <summary>
	/// Seconds left before every live enemy turns berserk; 0 or less means the countdown is off.
	/// </summary>
	private float _berserkTime;

	/// <summary>
	/// Running enemy index, shared by AddEnemy, GenerateSummonEnemy and GetEnemyIndex, so each
	/// created enemy gets its own number.
	/// </summary>
	private int _idxEnemy;

	/// <summary>
	/// Warning signs currently showing; Update walks it and retires entries whose _time has passed.
	/// </summary>
	private LinkedList<EnemyManager.sWarningWork> _dispWarnningObj = new LinkedList<EnemyManager.sWarningWork>();

	/// <summary>
	/// Three blocks laid out back to back: groundDepth per-row slots for NORMAL entries, then
	/// groundDepth*groundWidth cells for FALL, then another groundDepth*groundWidth cells for DASH,
	/// each cell indexed px + pz*groundWidth.
	/// </summary>
	public EnemyManager.sWarningWork[] _warningWork = new EnemyManager.sWarningWork[GroundManager.groundDepth + GroundManager.groundDepth * GroundManager.groundWidth * 2];

	private bool _onBossMode;

	/// <summary>
	/// Zero-based index of the current wave; -1 before the first wave starts.
	/// </summary>
	private int _nNowWave;

	/// <summary>
	/// Index into the current wave's enemy array of the next enemy to emit.
	/// </summary>
	private int _nNowEnemy;

	/// <summary>
	/// Seconds spent in Empty mode while enemies were still alive.
	/// </summary>
	private float _lossTime;

	private bool _skipWaveBonus;

	private bool _pauseWaveBonus;

	public int GetCurrentWave()
	{
		return this._nNowWave;
	}

	public int GetMaxWave()
	{
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		return (enemyList == null) ? 0 : enemyList.Length;
	}

	private static EnemyManager _mgr;

	private static readonly string _defaultEnemyTbl = "Assets/Resources/Data/EnemyTableDefault.json";

	private PanelWaveBonus _waveBonus;

	private PanelWaveInfo _waveInfo;

	/// <summary>
	/// Bitmask of the job types of enemies on the field, rebuilt every FixedUpdate.
	/// </summary>
	private int _FieldJobType;

	/// <summary>
	/// Set by ContinueEnemy so that the next GenerateEnemy call re-activates inactive enemies
	/// flagged _bNotEneset.
	/// </summary>
	private bool _bContinueGenerate;

	/// <summary>
	/// Set by ContinueEnemy so that the first emission after a continue happens at once instead of
	/// waiting; cleared once an enemy is emitted.
	/// </summary>
	private bool _bContinueGenerateEnemyTime;

	/// <summary>
	/// Indexed by wave; a non-empty entry exists only at the first wave of each 10-wave block, and
	/// it holds the assets to load when that wave is reached.
	/// </summary>
	private List<CharacterFactory.cLoadRequestData>[] _listLoadAsset;

	private List<CharacterFactory.cLoadRequestData>[] _listReleaseAsset;

	/// <summary>
	/// Highest wave whose load and release lists have been applied; -1 means none.
	/// </summary>
	private int _nLastLoadWave = -1;

	private GameObject _objPanelWaveBonusPrefab;

	private GameObject _objPanelWaveInfoPrefab;

	private GameObject _objPanelWaveBonusEffectPrefab;

	private Transform _enemy_group;

	private BattleManager _battleManager;

	internal int FieldJobType
	{
		get
		{
			return this._FieldJobType;
		}
	}

	public static EnemyManager Get()
	{
		return EnemyManager._mgr;
	}

	/// <summary>
	/// Only the first instance becomes the singleton returned by Get.
	/// </summary>
	public void Awake()
	{
		if (EnemyManager._mgr == null)
		{
			EnemyManager._mgr = this;
		}
		this._mode = EnemyManager.eMode.Standby;
		this._idxEnemy = 0;
		this._nNowWave = -1;
		this._nNowEnemy = 0;
		this._onBossMode = false;
		this._raidHP.Value = 0;
		this._lossTime = 0f;
		this._skipWaveBonus = false;
		this._pauseWaveBonus = false;
		this._bContinueGenerate = false;
		this._bContinueGenerateEnemyTime = false;
		this._objPanelWaveBonusPrefab = null;
		this._objPanelWaveInfoPrefab = null;
		this._objPanelWaveBonusEffectPrefab = null;
	}

	public void Start()
	{
		this._nNowWave = -1;
		this._battleManager = BattleManager.Get();
		this._enemy_group = this._battleManager.Group_Enemy;
		this._objPanelWaveBonusPrefab = (UnityEngine.Resources.Load("2D/Prefab/Battle/Panel_WaveBonus") as GameObject);
		this._objPanelWaveInfoPrefab = (UnityEngine.Resources.Load("2D/Prefab/Battle/Panel_WaveInfo") as GameObject);
		this._objPanelWaveBonusEffectPrefab = (UnityEngine.Resources.Load("2D/Prefab/Battle/GUI_Effect_02_slot") as GameObject);
		this._dispWarnningObj.Clear();
	}

	public void OnDestroy()
	{
		EnemyManager._mgr = null;
		this._objPanelWaveBonusPrefab = null;
		this._objPanelWaveInfoPrefab = null;
		this._objPanelWaveBonusEffectPrefab = null;
		this._battleManager = null;
		this._enemy_group = null;
		this._listLoadAsset = null;
		this._listReleaseAsset = null;
	}

	/// <summary>
	/// With fewer than 20 waves, every enemy character in the stage is requested up front and no
	/// per-wave lists are built. Otherwise waves are grouped in blocks of 10, and each block's
	/// unique asset requests, minus those already in the player list, are collected at wave index
	/// block*10. The load list for a block keeps what the previous block lacked, and the release
	/// list keeps what the previous block had but this one does not. Example: 25 waves gives
	/// fullStages 2 and restStage 1, so three blocks at indices 0, 10 and 20. Only block 0 is
	/// requested here; waveLoadRelease applies the rest.
	/// </summary>
	public void RequestAssetBundle(List<CharacterFactory.cLoadRequestData> listPlayerCharaAsset)
	{
		daCharacter chara = DataManager.chara;
		daSkill skill = DataManager.skill;
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		int waveCount = enemyList.Length;
		if (waveCount > 0 && enemyList[0].boss)
		{
			this._onBossMode = true;
		}
		this._listLoadAsset = null;
		this._listReleaseAsset = null;
		this._nLastLoadWave = -1;
		if (waveCount < 20)
		{
			List<int> duplication = new List<int>();
			foreach (EnesetList eneset in enemyList)
			{
				EnemyInfo[] enemy = eneset.enemy;
				for (int j = 0; j < enemy.Length; j++)
				{
					EnemyInfo info = enemy[j];
					charaParameter charaParam = chara.get(info.eneid);
					CharacterFactory.LoadCharacter(charaParam, -1, false, eCharaType.ENEMY, false, ref duplication);
				}
			}
			return;
		}
		// Sorting and then dropping empties and adjacent duplicates is required, because
		// findFromList does a binary search and needs a sorted list.
		listPlayerCharaAsset.Sort((CharacterFactory.cLoadRequestData x, CharacterFactory.cLoadRequestData y) => x._fullPath.CompareTo(y._fullPath));
		for (int i = listPlayerCharaAsset.Count - 1; i >= 0; i--)
		{
			if (listPlayerCharaAsset[i] == null || listPlayerCharaAsset[i]._fullPath.Length <= 0)
			{
				listPlayerCharaAsset.RemoveAt(i);
			}
		}
		for (int j = listPlayerCharaAsset.Count - 1; j > 0; j--)
		{
			CharacterFactory.cLoadRequestData current = listPlayerCharaAsset[j];
			CharacterFactory.cLoadRequestData ym = listPlayerCharaAsset[j - 1];
			if (current._fullPath.CompareTo(ym._fullPath) == 0)
			{
				listPlayerCharaAsset.RemoveAt(j);
			}
		}
		bool use_duplication_check = true;
		int stageNum = 10;
		int eachStage = 0;
		List<CharacterFactory.cLoadRequestData>[] allList = new List<CharacterFactory.cLoadRequestData>[waveCount];
		int nowStageIndex = 0;
		this._listLoadAsset = new List<CharacterFactory.cLoadRequestData>[waveCount];
		this._listReleaseAsset = new List<CharacterFactory.cLoadRequestData>[waveCount];
		int waveIndex = 0;
		List<int> stageDuplication = new List<int>();
		foreach (EnesetList eneset2 in enemyList)
		{
			allList[waveIndex] = new List<CharacterFactory.cLoadRequestData>();
			this._listLoadAsset[waveIndex] = new List<CharacterFactory.cLoadRequestData>();
			this._listReleaseAsset[waveIndex] = new List<CharacterFactory.cLoadRequestData>();
			EnemyInfo[] enemy = eneset2.enemy;
			for (int j = 0; j < enemy.Length; j++)
			{
				EnemyInfo info = enemy[j];
				charaParameter charaParam = chara.get(info.eneid);
				// The duplication list is cleared at each block boundary, so a character is
				// requested at most once per block but again in a later block.
				List<CharacterFactory.cLoadRequestData> loadData = CharacterFactory.LoadCharacter(charaParam, -1, false, eCharaType.ENEMY, use_duplication_check, ref stageDuplication);
				// All waves of a block add into the same bucket, the one at the block's first wave
				// index.
				allList[nowStageIndex * stageNum].AddRange(loadData);
			}
			waveIndex++;
			eachStage++;
			if (eachStage >= stageNum)
			{
				eachStage = 0;
				nowStageIndex++;
				stageDuplication.Clear();
			}
		}
		int fullStages = waveCount / stageNum;
		int restStage;
		if (waveCount % stageNum != 0)
		{
			restStage = 1;
		}
		else
		{
			restStage = 0;
		}
		int stageCount = fullStages + restStage;
		for (int k = 0; k < stageCount; k++)
		{
			List<CharacterFactory.cLoadRequestData> stageList = allList[k * stageNum];
			stageList.Sort((CharacterFactory.cLoadRequestData x, CharacterFactory.cLoadRequestData y) => x._fullPath.CompareTo(y._fullPath));
			for (int j = stageList.Count - 1; j >= 0; j--)
			{
				if (stageList[j] == null || stageList[j]._fullPath.Length <= 0)
				{
					stageList.RemoveAt(j);
				}
			}
			for (int j = stageList.Count - 1; j > 0; j--)
			{
				CharacterFactory.cLoadRequestData current = stageList[j];
				CharacterFactory.cLoadRequestData ym = stageList[j - 1];
				if (current._fullPath.CompareTo(ym._fullPath) == 0)
				{
					stageList.RemoveAt(j);
				}
			}
			for (int j = stageList.Count - 1; j >= 0; j--)
			{
				bool found = EnemyManager.findFromList(listPlayerCharaAsset, stageList[j]);
				if (found)
				{
					stageList.RemoveAt(j);
				}
			}
		}
		for (int k = 0; k < stageCount; k++)
		{
			List<CharacterFactory.cLoadRequestData> curList = allList[k * stageNum];
			int prevStage = k - 1;
			// A block with no requests left after filtering gets neither a load list nor a release
			// list, so nothing from the previous block is released at that point.
			if (curList.Count > 0)
			{
				if (prevStage < 0)
				{
					this._listLoadAsset[k * stageNum].AddRange(curList);
				}
				else
				{
					List<CharacterFactory.cLoadRequestData> prevList = allList[prevStage * stageNum];
					for (int j = 0; j < curList.Count; j++)
					{
						bool found = EnemyManager.findFromList(prevList, curList[j]);
						if (!found)
						{
							this._listLoadAsset[k * stageNum].Add(curList[j]);
						}
					}
				}
				if (prevStage >= 0)
				{
					List<CharacterFactory.cLoadRequestData> prevList = allList[prevStage * stageNum];
					for (int j = 0; j < prevList.Count; j++)
					{
						bool found = EnemyManager.findFromList(curList, prevList[j]);
						if (!found)
						{
							this._listReleaseAsset[k * stageNum].Add(prevList[j]);
						}
					}
				}
			}
		}
		// Block 0 counts as applied, so waveLoadRelease starts from wave 1.
		this._nLastLoadWave = 0;
		AssetBundleManager assetBundleManager = AssetBundleManager.Get();
		this._listLoadAsset[0].ForEach(delegate(CharacterFactory.cLoadRequestData data)
		{
			assetBundleManager.LoadRequest(data._type, data._path, data._name, AssetBundleManager.ePriority.Normal, false, false);
		});
	}

	/// <summary>
	/// Applies the release list and then the load list of every wave after _nLastLoadWave up to
	/// now_wave, so no skipped wave's lists are lost. Most entries are empty, and only block starts
	/// (0, 10, 20...) carry work. A wave that is already applied returns at once.
	/// </summary>
	private void waveLoadRelease(int now_wave)
	{
		if (this._nLastLoadWave >= now_wave)
		{
			return;
		}
		for (int i = this._nLastLoadWave + 1; i <= now_wave; i++)
		{
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			if (this._listReleaseAsset != null && this._listReleaseAsset[i] != null)
			{
				this._listReleaseAsset[i].ForEach(delegate(CharacterFactory.cLoadRequestData data)
				{
					assetBundleManager.ReleaseObject(data._path, data._name, false);
				});
				// Releasing bundle objects is followed by unloading unused assets and a collect,
				// wait for finalizers, collect sequence, which frees memory before the next
				// block's loads are queued.
				Resources.UnloadUnusedAssets();
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
			if (this._listLoadAsset != null && this._listLoadAsset[i] != null)
			{
				this._listLoadAsset[i].ForEach(delegate(CharacterFactory.cLoadRequestData data)
				{
					assetBundleManager.LoadRequest(data._type, data._path, data._name, AssetBundleManager.ePriority.Normal, false, false);
				});
			}
		}
		this._nLastLoadWave = now_wave;
	}

	/// <summary>
	/// Moves _nLastLoadWave past the last wave so that later waveLoadRelease calls do nothing, then
	/// releases the requests stored in the final wave's load list and clears memory. It runs at
	/// most once per set of lists.
	/// </summary>
	public void releaseAssetBundle()
	{
		if (this._listLoadAsset != null && this._nLastLoadWave < this._listLoadAsset.Length)
		{
			this._nLastLoadWave = this._listLoadAsset.Length;
			AssetBundleManager assetBundleManager = AssetBundleManager.Get();
			int index = this._listLoadAsset.Length - 1;
			this._listLoadAsset[index].ForEach(delegate(CharacterFactory.cLoadRequestData data)
			{
				assetBundleManager.ReleaseObject(data._path, data._name, false);
			});
			Resources.UnloadUnusedAssets();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
		}
	}

	/// <summary>
	/// Binary search by _fullPath over a list that must already be sorted by _fullPath; the loop
	/// narrows low and high, and the last remaining candidate at low is compared directly. Example:
	/// paths [a, c, e] searching "e": mid 1 ("c" &lt; "e") makes low 2 = high, and list[2] matches.
	/// </summary>
	private static bool findFromList(List<CharacterFactory.cLoadRequestData> list, CharacterFactory.cLoadRequestData search)
	{
		if (list.Count <= 0)
		{
			return false;
		}
		int high = list.Count - 1;
		int low = 0;
		while (low < high)
		{
			int mid = (high + low) / 2;
			int cmp = list[mid]._fullPath.CompareTo(search._fullPath);
			if (cmp == 0)
			{
				return true;
			}
			if (cmp > 0)
			{
				high = mid - 1;
			}
			else if (cmp < 0)
			{
				low = mid + 1;
			}
		}
		return list[low]._fullPath.CompareTo(search._fullPath) == 0;
	}

	public void FixedUpdate()
	{
		// GenerateEnemy returns true only once every enemy of the current wave has been emitted.
		// The mode then goes back to Battle to wait for the next wave, or to Empty after the last
		// wave, and the 30s berserk countdown starts.
		if (this._mode == EnemyManager.eMode.Generate && this.GenerateEnemy())
		{
			if (this._nNowWave < BattleDataManager.GetEnemyList().Length - 1)
			{
				this._mode = EnemyManager.eMode.Battle;
			}
			else
			{
				this._mode = EnemyManager.eMode.Empty;
			}
			this._berserkTime = 30f;
		}
		this._FieldJobType = 0;
		List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, true, false, true, false);
		foreach (CharaBehavior current in memberList)
		{
			// Each job type sets one bit, with the type masked to 0..31; enemies of job types 0
			// and 3 give 1 | 8 = 9.
			this._FieldJobType |= 1 << ((int)current._param.jobType & 31);
		}
	}

	public void Update()
	{
		float deltaTime = Time.deltaTime;
		switch (this._mode)
		{
		case EnemyManager.eMode.Battle:
			// A wave ends when no enemies remain, the game is not paused and the wave bonus is not
			// held. Because StartGenerate sets the wave to -1, the first pass here moves to wave
			// 0.
			if (!this._battleManager.IsPause() && this._battleManager.GetMemberCount(eCharaType.ENEMY, false, false, false, false) <= 0 && !this._pauseWaveBonus)
			{
				this._nNowWave++;
				this._battleManager.deleteAllWaveDeadEnemy();
				this._battleManager.deleteAllWaveDeadPlayer();
				BattleEffectManager battleEffectManager = BattleEffectManager.Get();
				battleEffectManager.checkEffectRef();
				this.waveLoadRelease(this._nNowWave);
				// When asset loads are pending, input is disabled and the game is paused until
				// WaitLoad sees the queue empty.
				if (0 < AssetBundleManager.Get().GetLoadRequestNum())
				{
					InterfaceManager.Get().EnableInput(false, false, false, true);
					this._battleManager.PauseGame(true);
					this._mode = EnemyManager.eMode.WaitLoad;
				}
				else
				{
					this._mode = EnemyManager.eMode.InitSlot;
				}
			}
			break;
		case EnemyManager.eMode.WaitLoad:
			if (AssetBundleManager.Get().GetLoadRequestNum() <= 0)
			{
				this._battleManager.PauseGame(false);
				this._mode = EnemyManager.eMode.InitSlot;
			}
			break;
		// Runs for a single frame: it sets the boss flag and wave labels, dims the ground, and
		// creates the bonus and info panels, then hands over to WaveBonus.
		case EnemyManager.eMode.InitSlot:
			this._mode = EnemyManager.eMode.WaveBonus;
			this._nNowEnemy = 0;
			UnityEngine.Resources.UnloadUnusedAssets();
			EnesetList[] enemyList = BattleDataManager.GetEnemyList();
			InterfaceManager interfaceManager = InterfaceManager.Get();
			PanelBattleGUI battleGUI = interfaceManager.GetBattleGUI();
			if (enemyList[this._nNowWave].boss)
			{
				this._onBossMode = true;
				battleGUI.SetBossWarning();
				battleGUI.SetPilicaHelp(true);
			}
			else
			{
				this._onBossMode = false;
			}
			this._lastEmitTime = this._battleManager.GetBattleTime();
			battleGUI.SetWaveNum(this._nNowWave + 1, enemyList.Length);
			interfaceManager.EnableInput(false, true, false, true);
			GroundManager groundManager = GroundManager.Get();
			groundManager.SetColorMode(GroundManager.eBgColorMode.Normal, new Color(0.3f, 0.3f, 0.3f, 1f), new Color(0.4f, 0.4f, 0.4f, 1f), 0f, null);
			// When the bonus is skipped, no panel is made and _waveBonus stays null; WaveBonus
			// then waits 2s of battle time from _lastEmitTime instead.
			if (!this._skipWaveBonus)
			{
				GameObject gameObject = NGUITools.AddChild(battleGUI._parentResult, this._objPanelWaveBonusPrefab);
				this._waveBonus = gameObject.GetComponent<PanelWaveBonus>();
				this._waveBonus.InitializeDrum(this._objPanelWaveBonusEffectPrefab);
				float manaSlotSpeedRate = PlayerManager.Get().getManaSlotSpeedRate();
				this._waveBonus.setManaSpeedRate(manaSlotSpeedRate);
			}
			GameObject infoObject = NGUITools.AddChild(battleGUI._parentResult, this._objPanelWaveInfoPrefab);
			infoObject.transform.localPosition = new Vector3(0f, 200f, 0f);
			this._waveInfo = infoObject.GetComponent<PanelWaveInfo>();
			this._waveInfo.Initialize(this._nNowWave + 1, enemyList.Length);
			break;
		case EnemyManager.eMode.WaveBonus:
			if (!this._battleManager.IsPause())
			{
				if ((this._skipWaveBonus && this._battleManager.GetBattleTime() > this._lastEmitTime + 2f) || (!this._skipWaveBonus && this._waveBonus.IsFinish()))
				{
					if (this._waveBonus != null)
					{
						this._waveBonus.GenerateBonus();
						UnityEngine.Object.Destroy(this._waveBonus.gameObject);
						this._waveBonus = null;
					}
					if (this._waveInfo != null)
					{
						this._waveInfo.Dismiss();
						this._waveInfo = null;
					}
					InterfaceManager.Get().EnableInput(true, true, true, true);
					GroundManager.Get().ResetBGColor();
					UnityEngine.Resources.UnloadUnusedAssets();
					// The player wave bonus is not run on the first wave.
					if (this._nNowWave > 0)
					{
						PlayerManager.Get().ExecWaveBonus();
					}
					// Resetting _lastEmitTime here makes the first enemy's wait count from the end
					// of the bonus, and setting _berserkTime to 0 stops any leftover countdown.
					this._lastEmitTime = this._battleManager.GetBattleTime();
					this._mode = EnemyManager.eMode.Generate;
					this._berserkTime = 0f;
				}
			}
			break;
		// Adds up time only while enemies are still alive after the last wave has been generated;
		// GetLossTimeAverage reads this.
		case EnemyManager.eMode.Empty:
			if (!this._battleManager.IsPause() && this._battleManager.GetMemberCount(eCharaType.ENEMY, true, false, true, false) > 0)
			{
				this._lossTime += deltaTime;
			}
			break;
		}
		if (this._battleManager.IsPause())
		{
			return;
		}
		// The countdown only runs while the game is unpaused; when it reaches zero every live
		// enemy turns berserk once and the timer turns off.
		if (0f < this._berserkTime && (this._berserkTime -= deltaTime) <= 0f)
		{
			List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, true, false, true, false);
			memberList.ForEach(delegate(CharaBehavior enemy)
			{
				enemy.SetBerserk(true);
			});
			this._berserkTime = 0f;
		}
		if (0 < this._dispWarnningObj.Count)
		{
			LinkedListNode<EnemyManager.sWarningWork> linkedListNode = this._dispWarnningObj.First;
			while (linkedListNode != null)
			{
				EnemyManager.sWarningWork value = linkedListNode.Value;
				// The next node is saved first, because Remove detaches the current node from the
				// list.
				LinkedListNode<EnemyManager.sWarningWork> next = linkedListNode.Next;
				if (0f < value._time && value._time <= this._battleManager.GetBattleTime())
				{
					if (value._flag)
					{
						Animation animation = value._obj.animation;
						animation["enemy_sign"].time = 0.5f;
						animation.Sample();
						animation.Stop();
					}
					else
					{
						value._obj.SetActive(false);
					}
					value._time = -1f;
					this._dispWarnningObj.Remove(linkedListNode);
				}
				linkedListNode = next;
			}
		}
	}

	/// <summary>
	/// Creates an enemy from its wave entry, parents it under the enemy group and registers it with
	/// BattleManager. It records the index in info.generateIdx so that a later continue can find
	/// and reuse this object instead of creating a new one.
	/// </summary>
	public CharaBehavior AddEnemy(EnemyInfo info)
	{
		BattleParam battleParam = new BattleParam();
		battleParam.CreateEnemy(info);
		GameObject gameObject = CharacterFactory.CreateCharacterByParam(eCharaType.ENEMY, battleParam, "Enemy #" + this._idxEnemy, -1, info.pz);
		gameObject.transform.parent = this._enemy_group;
		CharaBehavior component = gameObject.GetComponent<CharaBehavior>();
		component._index = this._idxEnemy;
		component._enemyInfo = info;
		battleParam.myCharaBehavior = component;
		this._battleManager.addCharaBehavior(component, true);
		info.generateIdx = this._idxEnemy;
		this._idxEnemy++;
		return component;
	}

	/// <summary>
	/// Returns true only once _nNowEnemy has passed the last enemy of the current wave. Each call
	/// can schedule warning signs for upcoming entries and emit at most one enemy, the one at
	/// _nNowEnemy, after its wait has passed since _lastEmitTime.
	/// </summary>
	private bool GenerateEnemy()
	{
		bool result = false;
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		EnesetList enesetList = enemyList[this._nNowWave];
		int enemyCount = enesetList.enemy.Length;
		// After a continue, enemies that were not created from the wave list are re-activated and
		// walked back in from column -1.
		if (this._bContinueGenerate)
		{
			this._bContinueGenerate = false;
			List<CharaBehavior> allCharaList = this._battleManager.GetAllCharaList(eCharaType.ENEMY);
			allCharaList.ForEach(delegate(CharaBehavior cb)
			{
				if (cb == null)
				{
					return;
				}
				if (!cb._isActive && cb._bNotEneset)
				{
					cb.SetActive(true);
					Vector3 position = GroundManager.GetPos(-1, cb._enemyInfo.pz);
					cb._transform.position = position;
					cb.RequestMoveTarget(GroundManager.GetPos(cb._enemyInfo.px, cb._enemyInfo.pz), false, false);
					cb.SetBerserk(false);
				}
			});
		}
		if (this._nNowEnemy >= enemyCount)
		{
			result = true;
		}
		else
		{
			EnemyInfo enemyInfo = enesetList.enemy[this._nNowEnemy];
			float battleTime = this._battleManager.GetBattleTime();
			float timeOffset = 0f;
			bool catchUp = false;
			if (this._battleManager.isBattleTimeAttack)
			{
				int memberCount = this._battleManager.GetMemberCount(eCharaType.ENEMY, true, false, true, false);
				if (memberCount <= 0)
				{
					catchUp = true;
				}
			}
			else if (this._bContinueGenerateEnemyTime)
			{
				catchUp = true;
			}
			// The offset pulls the emit time to just before now, so the next enemy appears this
			// frame. Example: lastEmit 10, wait 5 and battleTime 12 give offset -3.01 and an emit
			// time of 11.99, which is below 12.
			if (catchUp)
			{
				timeOffset = battleTime - (this._lastEmitTime + enemyInfo.wait) - 0.01f;
			}
			float totalWait = 0f;
			// totalWait adds up the waits from the current enemy onward, so each entry's expected
			// emit time is _lastEmitTime + totalWait; negative waits count as 0.
			for (int i = this._nNowEnemy; i < enemyCount; i++)
			{
				EnemyInfo enemyInfo2 = enesetList.enemy[i];
				totalWait += Mathf.Max(enemyInfo2.wait, 0);
				if (!enemyInfo2.warningInfo)
				{
					// A warning is prepared for entries that are not yet created or whose created
					// enemy still exists; entries whose enemy has been removed are marked done
					// without one.
					if (enemyInfo2.generateIdx < 0 || this._battleManager.FindEnemy(enemyInfo2.generateIdx) != null)
					{
						EnemyManager.sWarningWork warning = null;
						ENEMY_ADVENT_TYPE adventType = (ENEMY_ADVENT_TYPE)enemyInfo2.advent;
						float signTime = 2f;
						if (adventType == ENEMY_ADVENT_TYPE.NORMAL)
						{
							warning = this._warningWork[enemyInfo2.pz];
						}
						else if (adventType == ENEMY_ADVENT_TYPE.FALL)
						{
							int depth = GroundManager.groundDepth;
							int width = GroundManager.groundWidth;
							warning = this._warningWork[depth + enemyInfo2.px + enemyInfo2.pz * width];
							signTime = 1f;
						}
						else if (adventType == ENEMY_ADVENT_TYPE.DASH)
						{
							int baseIndex = GroundManager.groundDepth + GroundManager.groundDepth * GroundManager.groundWidth;
							int width = GroundManager.groundWidth;
							warning = this._warningWork[baseIndex + enemyInfo2.px + enemyInfo2.pz * width];
							signTime = 1f;
						}
						else
						{
							warning = this._warningWork[enemyInfo2.pz];
						}
						// A sign is shown from 2s before the expected emit and stays until sign
						// time after it. Example: lastEmit 10 and wait 3 show it once the time
						// passes 11, and a NORMAL sign ends at 15.
						if (battleTime > this._lastEmitTime + totalWait - 2f + timeOffset)
						{
							warning._obj.SetActive(true);
							warning._obj.animation.Play();
							warning._time = this._lastEmitTime + totalWait + signTime + timeOffset;
							warning._flag = false;
							enemyInfo2.warningInfo = true;
						}
						else
						{
							if (adventType == ENEMY_ADVENT_TYPE.NORMAL)
							{
								warning._flag = true;
							}
							else if (adventType == ENEMY_ADVENT_TYPE.FALL || adventType == ENEMY_ADVENT_TYPE.DASH)
							{
								warning._flag = false;
							}
							else
							{
								warning._flag = false;
							}
						}
						if (warning._time > 0f)
						{
							this._dispWarnningObj.AddLast(warning);
						}
					}
					else
					{
						enemyInfo2.warningInfo = true;
					}
				}
			}
			float emitTime = this._lastEmitTime + enemyInfo.wait + timeOffset;
			if (battleTime > emitTime)
			{
				CharaBehavior charaBehavior = null;
				// An entry that already has an object, as after a continue, is re-activated rather
				// than re-created. _lastEmitTime only moves if that object is still found, but the
				// cursor advances either way.
				if (enemyInfo.generateIdx >= 0)
				{
					charaBehavior = this._battleManager.FindEnemy(enemyInfo.generateIdx);
					if (charaBehavior != null)
					{
						charaBehavior.SetActive(true);
						this._lastEmitTime = battleTime;
					}
				}
				else
				{
					charaBehavior = this.AddEnemy(enemyInfo);
					this._lastEmitTime = battleTime;
				}
				ENEMY_ADVENT_TYPE adventType = (ENEMY_ADVENT_TYPE)enemyInfo.advent;
				if (charaBehavior != null)
				{
					if (this._bContinueGenerateEnemyTime)
					{
						this._bContinueGenerateEnemyTime = false;
					}
					charaBehavior._bOnceEndJump = false;
					// NORMAL enemies and unknown advent types walk in from column -1 of their row.
					// FALL enemies drop in place with a jump, and DASH enemies start 7 columns
					// left of their target, unclamped, and jump onto it.
					if (adventType == ENEMY_ADVENT_TYPE.NORMAL)
					{
						Vector3 position2 = GroundManager.GetPos(-1, enemyInfo.pz);
						charaBehavior._parachuteType = false;
						charaBehavior._transform.position = position2;
						charaBehavior.RequestMoveTarget(GroundManager.GetPos(enemyInfo.px, enemyInfo.pz), false, false);
						charaBehavior.SetBerserk(false);
					}
					else if (adventType == ENEMY_ADVENT_TYPE.FALL)
					{
						Vector3 position3 = GroundManager.GetPos(enemyInfo.px, enemyInfo.pz);
						charaBehavior._parachuteType = true;
						charaBehavior._transform.position = position3;
						charaBehavior.setJump(0.5f, 5f, ref position3, 0.25f);
						charaBehavior.SetActionTime(0.4f);
						charaBehavior.SetBerserk(false);
					}
					else if (adventType == ENEMY_ADVENT_TYPE.DASH)
					{
						Vector3 position4 = GroundManager.GetPos(enemyInfo.px, enemyInfo.pz);
						Vector3 position5 = GroundManager.GetPosNoClamp(enemyInfo.px - 7, enemyInfo.pz);
						charaBehavior._parachuteType = true;
						charaBehavior._transform.position = position5;
						charaBehavior.setJump(0.8f, 3.5f, ref position4, 0.01f);
						charaBehavior.SetActionTime(1f);
						charaBehavior.SetBerserk(false);
					}
					else
					{
						Vector3 position6 = GroundManager.GetPos(-1, enemyInfo.pz);
						charaBehavior._parachuteType = false;
						charaBehavior._transform.position = position6;
						charaBehavior.RequestMoveTarget(GroundManager.GetPos(enemyInfo.px, enemyInfo.pz), false, false);
						charaBehavior.SetBerserk(false);
					}
				}
				this._nNowEnemy++;
			}
		}
		return result;
	}

	/// <summary>
	/// True only when the current wave is a boss wave, all of its enemies have been emitted and no
	/// live enemy has isBoss set.
	/// </summary>
	internal bool isBossWave_BossDead()
	{
		bool result = false;
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		EnesetList enesetList = enemyList[this._nNowWave];
		if (enesetList.boss)
		{
			int enemyCount = enesetList.enemy.Length;
			if (this._nNowEnemy >= enemyCount)
			{
				result = true;
				List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, true, false, true, false);
				foreach (CharaBehavior current in memberList)
				{
					if (current != null)
					{
						if (current.isBoss)
						{
							result = false;
							break;
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Clears each entry's created index and warning flag so the waves start fresh, and enters
	/// Battle so Update starts wave 0. If several entries have hpMax above 0, the last one's
	/// current HP becomes the raid HP.
	/// </summary>
	public void StartGenerate()
	{
		this._mode = EnemyManager.eMode.Battle;
		this._nNowWave = -1;
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		for (int i = 0; i < enemyList.Length; i++)
		{
			EnesetList enesetList = enemyList[i];
			EnemyInfo[] enemy = enesetList.enemy;
			for (int j = 0; j < enemy.Length; j++)
			{
				EnemyInfo enemyInfo = enemy[j];
				enemyInfo.generateIdx = -1;
				enemyInfo.warningInfo = false;
				if (enemyInfo.hpMax > 0)
				{
					this._raidHP.Value = enemyInfo.hpCrnt;
					DataManager.battle.raidDamage = 0;
				}
				if (enemyInfo.wait < 0)
				{
					DebugUtils.LogError(string.Concat(new object[]
					{
						"Eneset Error!! enesetID:",
						DataManager.battle.id,
						"wait:",
						enemyInfo.wait
					}));
				}
			}
		}
	}

	/// <summary>
	/// Stops generation for good and takes down every warning sign.
	/// </summary>
	public void EndGenerate()
	{
		this._mode = EnemyManager.eMode.Empty;
		this.EnemyWarningDelete();
	}

	public void EnemyWarningDelete()
	{
		for (int i = 0; i < this._warningWork.Length; i++)
		{
			EnemyManager.sWarningWork warning = this._warningWork[i];
			warning._obj.SetActive(false);
			warning._time = -1f;
		}
		this._dispWarnningObj.Clear();
	}

	/// <summary>
	/// Rewinds the current wave after a continue: live enemies are reset, deactivated and moved to
	/// column -1. Generation then restarts from the wave's first entry, and because generateIdx
	/// values are kept, GenerateEnemy re-activates those same objects.
	/// </summary>
	public void ContinueEnemy()
	{
		List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, false, false, true, false);
		memberList.ForEach(delegate(CharaBehavior cb)
		{
			cb.mutateReturnOrginal();
			cb._transform.position = GroundManager.GetPos(-1, cb._enemyInfo.pz);
			cb.SetActive(false);
			cb._charaStatus.ResetStatus();
			cb._behaviorArray.ForEach(delegate(baseBehavior bh)
			{
				bh.continueReset();
			});
		});
		this._nNowEnemy = 0;
		this._mode = EnemyManager.eMode.Generate;
		this._lastEmitTime = this._battleManager.GetBattleTime();
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		foreach (EnesetList current in enemyList)
		{
			EnemyInfo[] enemy = current.enemy;
			for (int i = 0; i < enemy.Length; i++)
			{
				EnemyInfo enemyInfo = enemy[i];
				enemyInfo.warningInfo = false;
			}
		}
		if (this.IsBossMode())
		{
			InterfaceManager.Get().GetBattleGUI().SetPilicaHelp(false);
		}
		this._bContinueGenerate = true;
		this._bContinueGenerateEnemyTime = true;
	}

	public bool IsEnemyEmpty()
	{
		return this._mode == EnemyManager.eMode.Empty;
	}

	public bool IsBossMode()
	{
		return this._onBossMode;
	}

	public bool IsWaveBonus()
	{
		// The three modes between the end of one wave and the start of generating the next all
		// count as wave bonus.
		return this._mode == EnemyManager.eMode.WaveBonus || this._mode == EnemyManager.eMode.WaitLoad || this._mode == EnemyManager.eMode.InitSlot;
	}

	public bool IsGenerate()
	{
		return this._mode == EnemyManager.eMode.Generate;
	}

	public bool IsAppearBoss()
	{
		EnesetList[] enemyList = BattleDataManager.GetEnemyList();
		EnesetList[] array = enemyList;
		for (int i = 0; i < array.Length; i++)
		{
			EnesetList enesetList = array[i];
			if (enesetList.boss)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the current index and then advances it, sharing the counter with AddEnemy.
	/// </summary>
	public int GetEnemyIndex()
	{
		return this._idxEnemy++;
	}

	/// <summary>
	/// Returns null for a non-positive or unknown character id. Otherwise it spawns the character
	/// as an enemy at row 1 and sends it toward column 0, outside the wave list and without a
	/// generateIdx.
	/// </summary>
	public CharaBehavior GenerateSummonEnemy(int cid)
	{
		if (cid <= 0)
		{
			return null;
		}
		daCharacter chara = DataManager.chara;
		charaParameter charaParameter = chara.get(cid);
		if (charaParameter == null)
		{
			return null;
		}
		BattleParam battleParam = new BattleParam();
		battleParam.CreateByID(cid, true);
		battleParam.PostCharaCreate();
		GameObject gameObject = CharacterFactory.CreateCharacterByParam(eCharaType.ENEMY, battleParam, "Summon", -1, 1);
		gameObject.transform.parent = this._enemy_group;
		CharaBehavior component = gameObject.GetComponent<CharaBehavior>();
		component._index = this._idxEnemy;
		component.RequestMoveTarget(GroundManager.GetPos(0, 1), false, false);
		battleParam.myCharaBehavior = component;
		this._idxEnemy++;
		this._battleManager.addCharaBehavior(component, true);
		return component;
	}

	public void ExecRunAway()
	{
		List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, true, false, true, false);
		memberList.ForEach(delegate(CharaBehavior chr)
		{
			chr.SetVisible(true);
			chr._statusGage.SetActive(false);
			chr._charaStatus.ResetStatus();
			chr.SetExBehaviorMode(eBehaviorMode.exRunAway);
		});
	}

	/// <summary>
	/// While waiting, the mode is Standby so nothing is generated; turning the wait off resumes in
	/// Generate.
	/// </summary>
	public void ExecEnemyWait(bool enable, float xLimit)
	{
		List<CharaBehavior> memberList = this._battleManager.GetMemberList(eCharaType.ENEMY, true, false, true, false);
		memberList.ForEach(delegate(CharaBehavior chr)
		{
			chr._isWaitReq = enable;
			chr._waitXLimit = xLimit;
		});
		this._mode = (enable ? EnemyManager.eMode.Standby : EnemyManager.eMode.Generate);
	}

	/// <summary>
	/// Damage is the HP captured at start minus the HP given: 1000 at start and 650 now give 350.
	/// </summary>
	public void SetRaidHp(int hp)
	{
		DataManager.battle.raidDamage = this._raidHP.Value - hp;
	}

	/// <summary>
	/// Divides by the current wave index. Example: 6s of loss time at wave index 2 gives 3; at
	/// index 0 or -1 the total is returned unchanged.
	/// </summary>
	public float GetLossTimeAverage()
	{
		if (0 < this._nNowWave)
		{
			return this._lossTime / (float)this._nNowWave;
		}
		return this._lossTime;
	}

	public void SetSkipWaveBonus(bool flag)
	{
		this._skipWaveBonus = flag;
	}

	public void SetPauseWaveBonus(bool flag)
	{
		this._pauseWaveBonus = flag;
	}

	/// <summary>
	/// Wave cycle: Battle, then WaitLoad (only if loads are pending), InitSlot, WaveBonus and
	/// Generate, and back to Battle; Empty follows the last wave.
	/// </summary>
	private enum eMode
	{
		Standby,
		Generate,
		Battle,
		WaitLoad,
		InitSlot,
		WaveBonus,
		Empty
	}
}
