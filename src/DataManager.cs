/*
 * Holds the game's shared data model. It has plain records for battle results, enemy sets, items
 * and boss patterns, the daBattle state for the current quest, and the DataManager singleton that
 * builds the data-access objects and exposes them through static properties.
 * DataManager.CreateInstance must run before any static accessor is read, because each accessor
 * dereferences the single instance. daBattle keeps a per-helper last-use time table, saved as
 * gzip-compressed JSON in the documents folder, and updateHelperList combines it with friend and
 * helper lists to build a shuffled, sorted helper array. Time helpers derive server time from a
 * stored offset against the device UTC clock.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Ionic.Zlib;
using MemShuffle;

/// <summary>
/// isCardType splits the TreasureKind values into card-like kinds and all others.
/// </summary>
public class ItemDetail
{
	public TreasureType treasure;		// itemtype
	public TreasureKind type;			// itemkind
	public int id;						// itemid
	public int val;						// var
	public bool isClosed;				// visible
	public float fever;					// バトルのフィーバー開始時

	/// <summary>
	/// True only for the six kinds listed: chara, chara_rf, weapon_rf, weapon_ev, chara_lb and
	/// weapon_sk; every other TreasureKind value returns false.
	/// </summary>
	public bool isCardType{ get{ if((type == TreasureKind.chara) || (type == TreasureKind.chara_rf) || (type == TreasureKind.weapon_rf) || (type == TreasureKind.weapon_ev) || (type == TreasureKind.chara_lb) || (type == TreasureKind.weapon_sk)){ return true; } return false; } }
}

public class EnemyInfo
{
	public int				eneid;
	public int				wait;
	public int				px;
	public int				pz;
	public int				advent;
	public int				hp;
	public int				attack;
	public int				hpCrnt;
	public int				hpMax;
	public int				enemyIdx;
	public TreasureType		treasure;
	public int[]			mana;
    public int              generateIdx;
    public bool             warningInfo;
};

/// <summary>
/// Groups the enemies of one spawn set; daBattle.eneset holds an array of these, and
/// daBattle.ClearProgress sets that array to null.
/// </summary>
public class EnesetList
{
	public int				seq;
	public bool				boss;
	public EnemyInfo[]		enemy;
};

/// <summary>
/// Snapshot of one character's level, stats and weapon values; CharaResultInfo keeps two of them,
/// for the state before and after.
/// </summary>
public class CharaLvInfo
{
	public int				lv;
	public int				maxlv;
	public int				atk;
	public int				hp;
	/// <summary>
	/// Displayed exp divided by exp needed, set by CharaResultInfo.Create; it is 0 when next_exp is
	/// 0 and capped at 1.
	/// </summary>
	public float			expRate;
	public int				weaponid;
	public int				weaponlv;
	/// <summary>
	/// Set only when the card's skillid array has exactly three entries, taken from the third
	/// entry; otherwise it stays 0.
	/// </summary>
	public int				smeltSkillId;
	public int				attackOpt;
	public int				criticalOpt;
	public int				guardOpt;
}

public class CharaResultInfo
{
	public CharaLvInfo		prev;
	public CharaLvInfo		now;
	public int				expToNext;		// レベルアップまでの必要経験値.
	public int				successMode;	// 限凸モード
	public Texture			charaTex;
	public int				charaID = 0;
    public long             cardIdx = 0;
    public QuestDigest      newOpenedQuest = null;  // 新しく開いたクエスト情報
	// StructuringAssets取り込みUIのみcharaIDが有効な値です 他の取り込みUI
	public void Create(CardInfo cardPrev, CardInfo cardNow)
	{
		// Create reads cardNow unconditionally, so it must be non-null; cardPrev may be null.
		charaID = cardNow.ID;
		cardIdx = cardNow.idx;
        newOpenedQuest = null;  // 新しく開いたクエスト情報
        // 取り込まれる前のキャラステータス.
        prev = new CharaLvInfo();
        // With no previous card, prev copies cardNow's stats, so before and after match, but
        // prev.expRate is forced to 0 and prev.smeltSkillId is left at 0.
        if(cardPrev == null){
            prev.lv         = cardNow.lv;
            prev.maxlv      = cardNow.maxlv_now;
            prev.atk        = cardNow.ATK;
            prev.hp         = cardNow.HP;
            prev.weaponid   = cardNow.weaponid;
            prev.weaponlv   = cardNow.weaponlv;
            prev.attackOpt  = cardNow.weaponAttack;
            prev.criticalOpt = cardNow.weaponCritical;
            prev.guardOpt   = cardNow.weaponGuard;
            prev.expRate    = 0.0f;
        }else{
            prev.lv         = cardPrev.lv;
            prev.maxlv      = cardPrev.maxlv_now;
            prev.atk        = cardPrev.ATK;
            prev.hp         = cardPrev.HP;
            prev.weaponid   = cardPrev.weaponid;
            prev.weaponlv   = cardPrev.weaponlv;
            prev.attackOpt  = cardPrev.weaponAttack;
            prev.criticalOpt = cardPrev.weaponCritical;
            prev.guardOpt   = cardPrev.weaponGuard;
            // The division only runs when next_exp is non-zero. Example: disp_exp 30 and next_exp
            // 120 give 0.25, while disp_exp 150 gives 1.25, which the next check caps to 1.
            prev.expRate    = (cardPrev.next_exp == 0) ? 0.0f :
                (float)cardPrev.disp_exp / (float)cardPrev.next_exp;
            if(prev.expRate > 1f){
                prev.expRate = 1f;
            }
            if(cardPrev.skillid != null && cardPrev.skillid.Length == 3){
                prev.smeltSkillId = cardPrev.skillid[2];
            }
        }
        // 取り込み脱却後のステータス.
        now = new CharaLvInfo();
        now.lv          = cardNow.lv;
        now.maxlv       = cardNow.maxlv_now;
        now.atk         = cardNow.ATK;
        now.hp          = cardNow.HP;
        now.weaponid    = cardNow.weaponid;
        now.weaponlv    = cardNow.weaponlv;
        now.attackOpt   = cardNow.weaponAttack;
        now.criticalOpt = cardNow.weaponCritical;
        now.guardOpt    = cardNow.weaponGuard;
        now.expRate     = (cardNow.next_exp == 0) ? 0.0f :
            (float)cardNow.disp_exp / (float)cardNow.next_exp;
        if(now.expRate > 1f){
            now.expRate = 1f;
        }
        // The exp left in this level (disp_exp, as the rate uses).
        expToNext       = cardNow.next_exp - cardNow.disp_exp;
        if(cardNow.skillid != null && cardNow.skillid.Length == 3){
            now.smeltSkillId = cardNow.skillid[2];
        }
    }
};

public class PlayerResultInfo
{
	public int		exp;	// プレイヤー経験値
	public int		lv;		// プレイヤーLv.
	public int		money;	// 最大所持金
};

public class BattleResultBonus
{
	public bool t;	// 順位報酬係数
	public bool d;	// 属性倍率
	public bool s;	// スキルブースト
};

/// <summary>
/// Result payload that pairs before and after values for player level, exp rate, money, party cost,
/// friend cap and stamina, and adds per-character results, items and cards.
/// </summary>
public class daBattleEarning
{
	public int							exp;			// 獲得経験値 (戦闘リザルト)
	public int							chara_exp;		// 獲得経験値(実際には経験値は足されないが、昇級演出のため保持しておく)
	public int							gold;			// 獲得ゴールド (戦闘リザルト)
	public int							bonus_gold;		// 獲得ボーナスゴールド
	public BattleResultBonus			bonus;			// ゲームボーナスレート情報

	// ユーザ情報
	public int							prevLv;			// PC レベル				前
	public int							nowLv;			// PC レベル				後
	public float						prevExpRate;	// EXP比率					前
	public float						nowExpRate;		// EXP比率					後
	public int							expToNext;		// レベルアップまでの残り
	public int							prevMoney;		// 所持金
	public int							nowMoney;		// 所持金
	public int							prevCost;		// パーティコスト			前
	public int							nowCost;		// パーティコスト			後
	public int							prevFriendMax;	// 現在の友達上限数			前
	public int							nowFriendMax;	// 現在の友達上限数			後
	public int							prevStamina;	// スタミナ
	public int							nowStamina;		// スタミナ
	public int							recoverAP;		// 全回復にかかるAP数

	// キャラ情報
	public CharaResultInfo[]			chara;

	// アイテム情報
	public ItemDetail[]					treasure;

	// 装備中武器情報
	public CardInfo[]					card;
};

/// <summary>
/// Field modifiers whose values live inside ParamS wrappers, with the float properties reading and
/// writing through them. defphysics, defmagic, critical, movspeed and hp start at 1; attack and
/// drop start at 0.
/// </summary>
public class daBattleCondition
{
    /// <summary>
    /// Filled by daBattleCondition_.ToObject, which clears it first.
    /// </summary>
    public List<ParamS_long>            idx         = new List<ParamS_long>(0);
    private ParamS_float                _attack     = new ParamS_float(0);
	public float attack {
		get{ return _attack.Value; }
		set{ _attack.Value = value; }
	}
    private ParamS_float                _defphysics = new ParamS_float(1);
	public float defphysics {
		get{ return _defphysics.Value; }
		set{ _defphysics.Value = value; }
	}
    private ParamS_float                _defmagic   = new ParamS_float(1);
	public float defmagic {
		get{ return _defmagic.Value; }
		set{ _defmagic.Value = value; }
	}
    private ParamS_float                _critical   = new ParamS_float(1);
	public float critical {
		get{ return _critical.Value; }
		set{ _critical.Value = value; }
	}
    private ParamS_float                _movspeed   = new ParamS_float(1);
	public float movspeed {
		get{ return _movspeed.Value; }
		set{ _movspeed.Value = value; }
	}
    private ParamS_float                _drop       = new ParamS_float(0);
	public float drop {
		get{ return _drop.Value; }
		set{ _drop.Value = value; }
	}
    private ParamS_float                _hp         = new ParamS_float(1);
	public float hp {
		get{ return _hp.Value; }
		set{ _hp.Value = value; }
	}
};

/// <summary>
/// Flat counterpart of daBattleCondition; ToObject copies its values into an existing instance.
/// </summary>
public class daBattleCondition_
{
	public long[]		idx;
	public float		attack;
	public float		defphysics;
	public float		defmagic;
	public float		critical;
	public float		movspeed;
	public float		drop;
	public float		hp;

	public void ToObject(daBattleCondition obj)
	{
		// Clearing first leaves the target's idx list holding exactly this array's entries, in
		// order, instead of adding to earlier ones. idx must be non-null, or reading its Length
		// throws.
		obj.idx.Clear();
		for(int idx_idx = 0;idx_idx < idx.Length;idx_idx++){
			ParamS_long tmpidx = new ParamS_long();
			tmpidx.Value = idx[idx_idx];
			obj.idx.Add(tmpidx);
		}
		obj.attack		= attack;
		obj.defphysics	= defphysics;
		obj.defmagic	= defmagic;
		obj.critical	= critical;
		obj.movspeed	= movspeed;
		obj.drop		= drop;
		obj.hp			= hp;
    }
};

public class daBattleRule
{
	/// <summary>
	/// When this is zero or below, daBattle.timeLimit reports -1.
	/// </summary>
	public int		timelimit;
	public float	atk_up;
	public float	strength;
	public bool		p_help;		// ヘルパー固定
	public float	hp_up;		// HP上昇
};

/// <summary>
/// Per-quest battle state plus the helper scheduler. The constructor loads the helper-use table
/// from disk, so each instance starts from the last saved table.
/// </summary>
public class daBattle
{
    public int						stamina;
    public int						id;				// クエストID
    public int						bg;
    public int						bgm;			// BGM

	/// 段取りシナリオ
	public daDrama					drama;

	/// 情報：エネミー (敵編成)
	public EnesetList[]				eneset;

	/// 情報：ヘルパー (ヘルパー)
	public FriendInfo[]				helperMaster;	// マスタ参照用.
	/// <summary>
	/// Built by updateHelperList; useHelper and ClearProgress set it back to null, so it must be
	/// rebuilt before it is read again.
	/// </summary>
	public FriendInfo[]				helper = null;	// 一次加工リスト.
	public FriendInfo				selectedHelper;	// 選択済みヘルパー.
	public int						helperValidTime;// 時系列選択復元用.

	/// 情報：獲得報酬 (戦闘リザルト)
	public daBattleEarning	earning;

	/// ルール
    public  daBattleRule                rule;
    /// <summary>
    /// start resets this to 0 before each battle.
    /// </summary>
    private ParamS_int                  _raidDamage = new ParamS_int(0);
	public	int		raidDamage {
		get{ return _raidDamage.Value;	}
		set{ _raidDamage.Value = value; }
	}

    public  ParamS_int                  _BattleWave = new ParamS_int(-1);
    
	/// <summary>
	/// Returns rule.atk_up only when the raid's useSuperSoul flag is set and the game-info raid
	/// atk_up exactly equals this rule's atk_up; otherwise it returns 1.0. rule is dereferenced
	/// whenever the flag is set, so it must be non-null then.
	/// </summary>
	public	float	raidAttackUp {
		get{
			if( DataManager.raid.useSuperSoul
			&&  DataManager.gameinfo.raid.atk_up == rule.atk_up
			){
				return rule.atk_up;
			}else{
				return 1.0f;
			}
		}
	}

	/// 挑戦数：バトル許可用
    public int                      partyIdx;
    public int						tryCount;

    public int						waveMax;

	// 戦場効果.
    public daBattleCondition		condition;
    
    public bool                     autoBattle = false;
    
    public bool 					fastPlay = false;						// 初期設定の方が早い.
    
	// バトル直前のBattleMode.
	private BattleMode lastMode;
    
    /// <summary>
    /// Null until start is first called, which replaces it with an empty list.
    /// </summary>
    public List<int>				treasureOwnerIndex;
    
	///===============================================================================================
	/// ヘルパー保存スケジューラ
	///-----------------------------------------------------------------------------------------------
	// ヘルパー使用可能上限
	private int FriendUseMax = 15;
	/// <summary>
	/// updateHelperList picks at most FriendUseMax friends (15) and OtherUseMax non-friends (5), so
	/// one helper list holds at most 20 entries.
	/// </summary>
	private int OtherUseMax = 5;

	// ヘルパー使用時刻を記録
	private Dictionary<int, int> _HelperUseTime = null;

	/// <summary>
	/// After construction _HelperUseTime is never null, because Load assigns a fresh dictionary
	/// before any of its early returns.
	/// </summary>
	public daBattle()
	{
		Load();
	}

	/// <summary>
	/// Serializes the uid-to-time table to JSON, gzip-compresses it and writes helper.data4 under
	/// the documents path. Any exception is logged and not rethrown, so callers carry on with the
	/// in-memory table.
	/// </summary>
	public void Save()
	{
		try{
			string szHelper = MiniJSON.Json.Serialize(_HelperUseTime);
			string pathHelper = FileLoader.GetDocumentsPath() + "/helper.data4";
			byte[] binaryHelper = GZipStream.CompressString(szHelper);
			NativePlugin.WriteBinary(pathHelper, binaryHelper);
		}catch(System.Exception e){
			DebugUtils.LogError("daBattle.Save() Exception: " + e.ToString());
		}
	}

	/// <summary>
	/// Reverses Save: it reads the bytes, decompresses them, parses the JSON into string keys and
	/// values, then converts both to int.
	/// </summary>
	private void Load()
	{
		string pathHelper = FileLoader.GetDocumentsPath() + "/helper.data4";
		_HelperUseTime = new Dictionary<int, int>();
		// A missing file is not an error and leaves the table empty.
		if(!File.Exists(pathHelper)){
			// セーブデータ無し
			return;
		}
		byte[] binaryHelper = NativePlugin.ReadBinary(pathHelper);
		if(binaryHelper == null){
			DebugUtils.LogError("daBattle.Load() file load error. " + pathHelper);
			return;
		}

		string szHelper = null;
		try{
			szHelper = GZipStream.UncompressString(binaryHelper);
			if(szHelper == null){
				DebugUtils.LogError("daBattle.Load() error Ionic.Zlib.GZipStream.UncompressString(). " + pathHelper);
				return;
			}
		}catch(System.Exception e){
			DebugUtils.LogError("daBattle.Load()Exception: " + e.ToString());
			return;
		}

		// JSON object keys come back as strings, hence int.Parse on each key. Values are parsed
		// from their ToString form, so a stored 1700 becomes "1700" and then 1700.
		System.Object data = MiniJSON.Json.Deserialize(szHelper);
		Dictionary<string, System.Object> dicHelper = data as Dictionary<string, System.Object>;
		if(data == null || dicHelper == null){
			DebugUtils.LogError("daBattle.Load() data is null. data:" + data + "dic:" + dicHelper);
			return;
		}

		System.Exception formatException = null;
		bool loadError = false;
		// The loop stops at the first null key or value, or at the first key or value that
		// int.Parse rejects as malformed or out of int range.
		foreach(KeyValuePair<string,System.Object> item in dicHelper)
		{
			if(item.Key == null || item.Value == null){
				DebugUtils.LogError("daBattle.Load() value is null. item.Key:" + item.Key + " item.Value:" + item.Value);
				loadError = true;
				break;
			}
			int key;
			int val;
			try{
				key = int.Parse(item.Key);
				val = int.Parse(item.Value.ToString());
			}catch(System.FormatException e){
				formatException = e;
				DebugUtils.LogError("daBattle.Load() FormatExceptionl. item.Key:" + item.Key + " item.Value:" + item.Value.ToString());
				loadError = true;
				break;
			}catch(System.OverflowException e){
				formatException = e;
				loadError = true;
				DebugUtils.LogError("daBattle.Load() OverflowException. item.Key:" + item.Key + " item.Value:" + item.Value.ToString());
				break;
			}
			_HelperUseTime.Add(key, val);
		}
		// After any such error the partly filled table is replaced with an empty one, so every
		// helper then counts as never used.
		if(loadError){
			DebugUtils.LogError("daBattle.Load() load error." + pathHelper);
			if(formatException != null){
				DebugUtils.LogError("daBattle.Load() load error Exception. \"" + formatException.ToString() + "\"");
			}
			_HelperUseTime = new Dictionary<int, int>();
		}
	}
	/// <summary>
	/// Drops quest-specific data and reloads the helper-use table from disk, which discards
	/// in-memory changes made since the last Save.
	/// </summary>
	public void ClearProgress()
	{
		drama = null;
		helper = null;
		helperMaster = null;
		eneset = null;
		helperValidTime = 0;
		Load();
	}

	public int HelperMinimum{ get{ return 1; } }		// フレンド表示＝1

	/// <summary>
	/// Stamps uid with the current server time, clears the cached helper array and saves at once,
	/// so the next daBattle construction loads the stamp.
	/// </summary>
	public void useHelper(int uid)
	{
		int serverTime = DataManager.getServerTime();
		if(_HelperUseTime.ContainsKey(uid)){
			_HelperUseTime[uid] = serverTime;
		}else{
			_HelperUseTime.Add(uid, serverTime);
		}
		helper = null;
		Save();
	}
	///===============================================================================================
	/// ヘルパー選抜
	///-----------------------------------------------------------------------------------------------
	public void updateHelperList()
	{
		// Builds helper in two passes: up to FriendUseMax friends from user.friendList, then up to
		// OtherUseMax non-friends from helperMaster. Each pass walks a shuffled copy, so the
		// source arrays keep their order.
		List<FriendInfo> select = new List<FriendInfo>();
		// at counts chosen friends and pt counts chosen non-friends; their sum decides whether the
		// retry loop below runs again.
		int at=0;
		int pt=0;

		// 検査：お友達
		FriendInfo[] arrangedFriend = (FriendInfo[])DataManager.user.friendList.Clone();
		new System.Random().Shuffle(arrangedFriend);
		foreach(FriendInfo item in arrangedFriend){
			DebugUtils.Assert(item.isFriend, "친구플래그가 설정되어있지 않다");
			if(at >= FriendUseMax){
				break;
			}
			// 最終ログインが指定時間より前なら不採用
			if(DataManager.getServerTime() - item.lasttime > DataManager.config.friend_last){
				continue;
			}
			bool unusable = false;			// 使用不可
			bool renew = false;				// リスト更新済み
			// A friend used less than friend_recycle seconds ago is unusable, unless they have
			// logged in since that use (renew). A usable or renewed friend's entry is removed from
			// the table only in memory; the removal is written by the next Save. Example: with
			// friend_recycle 600, a friend used 300 seconds ago with no later login is skipped,
			// and one used 900 seconds ago is picked.
			if(_HelperUseTime.ContainsKey(item.uid)){
				unusable = (DataManager.getServerTime() - _HelperUseTime[item.uid] < DataManager.config.friend_recycle);
				renew = (_HelperUseTime[item.uid] < item.lasttime);
				if(!unusable || renew){
					_HelperUseTime.Remove(item.uid);
				}
			}
			// Inserting at index at appends friends in pick order; the later Sort decides the
			// final order.
			if(at < FriendUseMax){
				if(!unusable || renew){
					select.Insert(at, item);	// 利用可/回復済み k-10.友達は10 >=6.最優先
					at++;
				}
			}
		}

		// 検査：スかウトマン
		arrangedFriend = (FriendInfo[])DataManager.battle.helperMaster.Clone();
		// helperMaster is read through DataManager.battle, not this instance, and must be
		// non-null, since ClearProgress sets it to null and Clone would then throw.
		new System.Random().Shuffle(arrangedFriend);
		bool first = true;
		// Runs at most twice. If the first pass picks nobody at all, the table entries of
		// non-friends in helperMaster are removed and the pass repeats with first false, which
		// skips the cooldown check. If that second pass also picks nobody, break ends the loop
		// with an empty list.
		do{
			foreach(FriendInfo item in arrangedFriend){
				if(pt >= OtherUseMax){
					break;
				}
				if(DataManager.user.isFriend(item.uid)){
					continue;	// フレンドは除く
				}
				if(item.uid == DataManager.session.uid){
					continue;	// 自分をヘルパーに指定できない
				}
				bool unusable = false;			// 使用不可
                if(first && _HelperUseTime.ContainsKey(item.uid))
                {
                    unusable = (DataManager.getServerTime() - _HelperUseTime[item.uid] < DataManager.config.helper_recycle);
                    if(!unusable)
                    {
                        _HelperUseTime.Remove(item.uid);
                    }
                }
				if(pt < OtherUseMax && !unusable){
                    select.Add(item);	// 利用可/回復済み k-6.これよりは下
					pt++;
				}
			}
			if(at + pt == 0){
				if(!first){
					break;
				}
				foreach(FriendInfo item in arrangedFriend){
					if(_HelperUseTime.ContainsKey(item.uid)){
						if(!DataManager.user.isFriend(item.uid)){
							_HelperUseTime.Remove(item.uid);
						}
					}
				}
			}
			first = false;
		}while((at + pt) == 0);

		// 整列：友達、最終ログイン時刻降順
		select.Sort((FriendInfo a, FriendInfo b)=>{
			if(a.isFriend && !b.isFriend){
				return -1;
			}else if(!a.isFriend && b.isFriend){
				return 1;
			}
			return b.lasttime - a.lasttime;
		});

		helper = select.ToArray();
	}
	///===============================================================================================

	// バトル開始.
	public void start(BattleMode mode)
	{
		// Call before each battle: it records the mode for getBattleMode, zeroes raid damage and
		// starts an empty treasure-owner list.
		lastMode = mode;
        
		raidDamage = 0;		// レイドボスへのダメージをリセットする.
        
        treasureOwnerIndex = new List<int>();
	}
    
	/// <summary>
	/// Returns -1 when rule is null or timelimit is 0 or below; a timelimit of 180 returns 180.
	/// </summary>
	public int timeLimit { get{ return (rule==null || rule.timelimit <= 0) ? -1 : rule.timelimit; } }

	// 現在のBattleModeの取得.
	public BattleMode getBattleMode() { return lastMode; }

	public bool hasDrama		{ get{ return (drama!=null && drama.isExecutable()); } }
	/// <summary>
	/// Both this check and hasEndingDrama build on hasDrama, so they are false whenever drama is
	/// null or not executable, and each also needs charaList set.
	/// </summary>
	public bool hasOpeningDrama	{ get{ return (hasDrama && drama.charaList != null && drama.opening != null); } }
	public bool hasEndingDrama	{ get{ return (hasDrama && drama.charaList != null && drama.ending != null); } }

    /// <summary>
    /// Rows of (drama background ID, bg value) that setBackgroundByDramaBG searches in order. IDs
    /// 34 and 38 are not listed, so they get the default.
    /// </summary>
    private int[,] bgArray = new int[,]{
        { 16, 9 }, { 17, 1 }, { 18, 1 }, { 19, 1 }, { 20, 6 }, { 21, 4 },
        { 22, 2 }, { 23, 1 }, { 24, 12 }, { 25, 9 }, { 26, 1 }, { 27, 2 },
        { 28, 2 }, { 29, 8 }, { 30, 7 }, { 31, 6 }, { 32, 5 }, { 33, 13 },
        { 35, 13 }, { 36, 12 }, { 37, 4 }, { 39, 3 }
    };

    /// <summary>
    /// Acts only while bg is -1, so a bg that is already set is never overwritten. Example: bgID 24
    /// sets bg to 12, while bgID 34 runs off the table, leaving i equal to the row count, and sets
    /// bg to 10.
    /// </summary>
    public void setBackgroundByDramaBG(int bgID)
    {
        if(bg != -1){
            return;
        }
        
        int cont = bgArray.GetLength(0);
        int i;
        for(i = 0;i < cont;i++){
            if(bgID == bgArray[i, 0]){
                bg = bgArray[i, 1];
                break;
            }
        }
        if(i == cont){
            bg = 10;
        }
    }
};

/// <summary>
/// Boss pattern whose numbers are held in ParamS_int wrappers; its skill list is built on demand
/// from the seven skill IDs.
/// </summary>
public class BattleBossPattern
{
    private List<BattleBossSkill> _listBattleBossSkill;

    private ParamS_int          _patternid	= new ParamS_int(0);
    internal int patternid { get{ return _patternid.Value; }	set{ _patternid.Value = value; } }

    private ParamS_int	        _hpstart	= new ParamS_int(0);
    internal int hpstart { get{ return _hpstart.Value; }	set{ _hpstart.Value = value; } }

    private ParamS_int	        _hpend		= new ParamS_int(0);
    internal int hpend { get{ return _hpend.Value; }	set{ _hpend.Value = value; } }

    private ParamS_int	        _skillid0	= new ParamS_int(0);
    internal int skillid0 { get{ return _skillid0.Value; }	set{ _skillid0.Value = value; } }

    private ParamS_int	        _skillid1	= new ParamS_int(0);
    internal int skillid1 { get{ return _skillid1.Value; }	set{ _skillid1.Value = value; } }

    private ParamS_int	        _skillid2	= new ParamS_int(0);
    internal int skillid2 { get{ return _skillid2.Value; }	set{ _skillid2.Value = value; } }

    private ParamS_int	        _skillid3	= new ParamS_int(0);
    internal int skillid3 { get{ return _skillid3.Value; }	set{ _skillid3.Value = value; } }

    private ParamS_int			_skillid4	= new ParamS_int(0);
    internal int skillid4 { get{ return _skillid4.Value; }	set{ _skillid4.Value = value; } }

    private ParamS_int			_skillid5	= new ParamS_int(0);
    internal int skillid5 { get{ return _skillid5.Value; }	set{ _skillid5.Value = value; } }

    private ParamS_int	        _skillid6	= new ParamS_int(0);
    internal int skillid6 { get{ return _skillid6.Value; }	set{ _skillid6.Value = value; } }

    private ParamS_int	        _priority   = new ParamS_int(0);
    internal int priority { get{ return _priority.Value; }	set{ _priority.Value = value; } }

    /// <summary>
    /// Returns null until makeListBattleBossSkill has run.
    /// </summary>
    internal List<BattleBossSkill> getListBattleBossSkill()
    {
        return _listBattleBossSkill;
    }

    /// <summary>
    /// Builds the list only once, and later calls return early, so skillid changes made after the
    /// first call are not reflected. Zero IDs are skipped and IDs that bossparameter returns null
    /// for are dropped, so the list keeps skillid0..6 order but may hold anywhere from zero to
    /// seven skills.
    /// </summary>
    internal void makeListBattleBossSkill()
    {
        if(_listBattleBossSkill != null)
        {
            return;
        }
        
        _listBattleBossSkill = new List<BattleBossSkill>();

        int[] skillIndex = new int[]{
            skillid0, skillid1, skillid2, skillid3,
            skillid4, skillid5, skillid6
        };
        
        foreach(int id in skillIndex)
        {
            if(id == 0)
            {
                continue;
            }
            
            BattleBossSkill bbs = DataManager.bossparameter.getBosSkill(id);
            
            if(bbs != null)
            {
                _listBattleBossSkill.Add(bbs);
            }
        }
    }
};

/// <summary>
/// Flat counterpart of BattleBossPattern. ToObject copies every numeric field; name is not copied,
/// since the target has no such field.
/// </summary>
public class BattleBossPattern_
{
    public string   name = string.Empty;
    public int      patternid;
    public int      hpstart;
    public int      hpend;
    public int      skillid0;
    public int      skillid1;
    public int      skillid2;
    public int      skillid3;
    public int      skillid4;
    public int      skillid5;
    public int      skillid6;
    public int      priority;

    public void ToObject(BattleBossPattern obj)
    {
        obj.patternid   = this.patternid;
        obj.hpstart     = this.hpstart;
        obj.hpend       = this.hpend;
        obj.skillid0    = this.skillid0;
        obj.skillid1    = this.skillid1;
        obj.skillid2    = this.skillid2;
        obj.skillid3    = this.skillid3;
        obj.skillid4    = this.skillid4;
        obj.skillid5    = this.skillid5;
        obj.skillid6    = this.skillid6;
        obj.priority    = this.priority;
    }
}

// ゲーム全体のデータ構造体
public class DataManager : ScriptableObject
{
	/// <summary>
	/// Set once by CreateInstance. Every static accessor dereferences it, so reading any of them
	/// before CreateInstance throws NullReferenceException.
	/// </summary>
	private static DataManager _inst = null;

	private DataAccessor				_accessorInst;	// Data-Access用インスタンス, daXXXから使用

	private daSession					_session;		// セッション情報管理クラス
	private daConfig					_config;		// 通信設定管理クラス
	private daUser						_user;			// ユーザーデータ管理クラス
	private daFile						_file;			// ファイル管理クラス
	private daBattle					_battle;		// 戦闘管理クラス
	private daCharacter					_chara;			// キャラクター管理クラス
	private daWeapon					_weapon;		// 武器管理クラス
	private daItem						_item;			// アイテム管理クラス
	private daSkill						_skill;			// スキル管理クラス
	private daEpisode					_episode;		// エピソードデータ管理
	private daMap						_map;			// マップデータ管理
	private daQuest						_quest;			// クエストデータ管理
	private daRaid						_raid;			// レイドデータ管理
	private daCover						_cover;			// カバーデータ管理
	private daGameInfo					_gameinfo;		// ゲーム全体情報
	private daShopItem					_shop;			// ショップアイテムデータ管理
	private daBookMaster				_booklist;		// 図鑑データ管理
	private daCharaMotion				_motionlist;	// キャラクターモーションリスト
	private daMission					_missionlist;	// ミッションリスト
	private daBattleInfo				_battleinfo;	// バトル情報
	private daVarious					_various;		// 雑多なサーバー正データ管理
	private FileConfig					_fileConfig;	// ファイル設定(server.ini)

	private daBattleBossParameter		_bossParameter;	// バトルボスパターン等情報: battle_boss_parameter系
	private daSupporterAbility			_superterAbility;	// えこひいきサポーター効果情報: Supporterability系
	private daHome						_home;			// ホーム設定情報
	private daCasino					_casino;		// カジノ情報
	private daTips						_tips;			// tips情報
	private daEnvironment				_environment;	// 環境設定情報
	private daWorldAreaInfo				_worldArea;		// ワールドエリア：王宮情報
	/// <summary>
	/// Device UTC seconds minus server seconds, set by setServerTime; getServerTime subtracts it
	/// from the device clock.
	/// </summary>
	private int							_serverTimeDiff;// サーバ時刻差

	// アクセサーGameObject
	private static GameObject			_accessorObj = null;

	// UUID
	private static string UUID = null;
	/// <summary>
	/// Set to false when a GetUUID request starts, and to true only when a callback reports
	/// success.
	/// </summary>
	private static bool EnableUUID = false;

	// Serverで使用するURLを設定
	private static string _serverURL = string.Empty;

	// プロパティ群.
	public static DataAccessor	accessor	{ get{ return _inst._accessorInst; } }
	public static daConfig		config		{ get{ return _inst._config; } }
	public static daUser		user		{ get{ return _inst._user; } }
	public static daFile		file		{ get{ return _inst._file; } }
	public static daSession		session		{ get{ return _inst._session; } }
	public static daBattle		battle		{ get{ return _inst._battle; } }
    public static daGameInfo	gameinfo	{ get{ return _inst._gameinfo; } }
	public static daCharacter	chara		{ get{ return _inst._chara; } }
	public static daWeapon		weapon		{ get{ return _inst._weapon; } }
	public static daSkill		skill		{ get{ return _inst._skill; } }
	public static daMap			map			{ get{ return _inst._map; } }
	public static daEpisode		episode		{ get{ return _inst._episode; } }
	public static daQuest		quest		{ get{ return _inst._quest; } }
	public static daItem		item		{ get{ return _inst._item; } }
	public static daRaid		raid		{ get{ return _inst._raid; } }
	public static daCover		cover		{ get{ return _inst._cover; } }
	public static daShopItem	shop		{ get{ return _inst._shop; } }
	public static daBookMaster	booklist	{ get{ return _inst._booklist; } }
	public static daCharaMotion	motionlist	{ get{ return _inst._motionlist; } }
	public static daMission		missionlist	{ get{ return _inst._missionlist; } }
	public static daBattleInfo	battleinfo	{ get{ return _inst._battleinfo; } }
	public static daCasino		casino		{ get{ return _inst._casino; } }
	public static daHome		home		{ get{ return _inst._home; } }
	public static daVarious		various		{ get{ return _inst._various; } }
	public static daEnvironment	environment	{ get{ return _inst._environment; } }
	public static daWorldAreaInfo	worldArea	{ get{ return _inst._worldArea; } }
	public static FileConfig	fileConfig	{ get{ return _inst._fileConfig; } }


	public static daBattleBossParameter		bossparameter 	{ get{ return _inst._bossParameter; } }
	public static daSupporterAbility		superterAbility	{ get{ return _inst._superterAbility; } }
	public static daTips		tips			{ get{ return _inst._tips; } }

	public readonly static DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static string serverURL{ get { return _serverURL; } set { _serverURL = value; } }

	/// <summary>
	/// True only when the server's version info is loaded and its worldinfo number equals the
	/// locally stored one. A missing PlayerPrefs entry reads as 0.
	/// </summary>
	public static bool MasterDataVersionValid
	{
		get
		{
			bool ret = (gameinfo.version != null && gameinfo.version.worldinfo == GetLocalMasterVersion("worldinfo"));
			return ret;
		}
	}

	// ローカルバージョンの取得・設定.
	public static int GetLocalMasterVersion(string key)
	{
		// The PlayerPrefs key joins "MST", the value of TalrorixPlugin.PlayerPref and the given
		// key, so stored versions are kept separately for each PlayerPref value.
		return PlayerPrefs.GetInt("MST" + TalrorixPlugin.PlayerPref + key, 0);
	}
	public static void SetLocalMasterVersion(string key, int version)
	{
		PlayerPrefs.SetInt("MST" + TalrorixPlugin.PlayerPref + key, version);
	}

	/// <summary>
	/// Calls GetUUID with false where IssueUUID passes true. On failure it shows an error window
	/// whose retry callback calls InitUUID again, so it keeps asking until a request succeeds or
	/// the user stops retrying.
	/// </summary>
	public static void InitUUID()
	{
		EnableUUID = false;
		NativePlugin.GetUUID(false, (bool result, string ret_id) => {
			if (result)
			{	//正常な場合はUUIDをセットする
				UUID = ret_id;
				EnableUUID = result;
			}
			else
			{	// エラーケース
				// A ret_id of "MAINTENANCE" selects the maintenance message; any other failure
				// shows the access-error message.
				string errMsg = (ret_id == "MAINTENANCE") ? Localization.instance.Get("ID_UI_MAINTENANCE") : Localization.instance.Get("ID_MSG_ACCESS_ERROR");
				SequenceManager.SetErrorWindow((res)=>{ InitUUID(); }, errMsg, Localization.instance.Get("ID_UI_RETRY"), null);
			}
		});
	}
	
	public static void IssueUUID()
	{
		EnableUUID = false;
		// Unlike InitUUID, this stores ret_id and the result even on failure, and shows no error
		// window.
		NativePlugin.GetUUID(true, (bool result, string ret_id) => {
			UUID = ret_id;
			EnableUUID = result;
		});
	}

	public static string GetUUID(){
		return UUID;
	}

	public static bool IsEnableUUID(){
		return EnableUUID;
	}
    /// <summary>
    /// The Unity bool check on _inst makes repeat calls return early, so the sub-objects are
    /// created only once.
    /// </summary>
    public static void CreateInstance()
	{
		// 既にDataManagerが存在していればスキップ.
		if(_inst){
			return;
		}

		// DataManagerをScriptableObjectのインスタンスとして生成.
		DataManager dm = CreateInstance<DataManager>() as DataManager;
		_inst = dm;

		// daBattle is constructed in this sequence, so its helper table is read from disk during
		// CreateInstance.
		_inst._fileConfig = new FileConfig("server.ini");

		// クラス生成.
		_inst._session = new daSession();
		_inst._config = new daConfig();
		_inst._file = new daFile();
		_inst._user = new daUser();
		_inst._map = new daMap();
		_inst._quest = new daQuest();
		_inst._battle = new daBattle();
		_inst._chara = new daCharacter();
		_inst._weapon = new daWeapon();
		_inst._item = new daItem();
		_inst._skill = new daSkill();
		_inst._episode = new daEpisode();
		_inst._gameinfo = new daGameInfo();

		_inst._raid = new daRaid();
		_inst._cover = new daCover();
		_inst._shop = new daShopItem();
		_inst._booklist = new daBookMaster();
		_inst._motionlist = new daCharaMotion();
		_inst._bossParameter = new daBattleBossParameter();
		_inst._missionlist = new daMission();
		_inst._battleinfo = new daBattleInfo();
		_inst._various = new daVarious();
		_inst._superterAbility	= new daSupporterAbility();
		_inst._home = new daHome();
		_inst._casino = new daCasino();
		_inst._tips = new daTips();
		_inst._environment = new daEnvironment();
		_inst._worldArea = new daWorldAreaInfo();
		_inst._serverTimeDiff = 0;

		// アクセサ生成.
		_accessorObj = new GameObject();
		_accessorObj.name = "DataManager Accessor";
		_accessorObj.isStatic = true;
		
		_inst._accessorInst = _accessorObj.AddComponent("DataAccessor") as DataAccessor;
		DebugUtils.Assert(_inst._accessorInst != null, "DataAccessor Instanciate Failed!!");

		// シーン切り替えで消さないように.
		DontDestroyOnLoad(_accessorObj);
	}

	/// <summary>
	/// Resets exactly seven sub-objects (user, map, battle, quest, raid, cover, missionlist); the
	/// others, such as chara, weapon and gameinfo, keep their state.
	/// </summary>
	public static void ClearProgress()
	{
		_inst._user.ClearProgress();
		_inst._map.ClearProgress();
		_inst._battle.ClearProgress();
		_inst._quest.ClearProgress();
		_inst._raid.ClearProgress();
		_inst._cover.ClearProgress();
		_inst._missionlist.ClearProgress();
	}

	///--------------------------------------------------------------------------------------------------------------------------
	/// 時刻処理エリア
	///--------------------------------------------------------------------------------------------------------------------------
	// サーバの時刻 Loginレスポンスを元に設定する.
	public static int getServerTime()		{ return getUnixTime() - _inst._serverTimeDiff; }
	/// <summary>
	/// Same offset scaled to milliseconds. The diff is cast to long before multiplying by 1000, so
	/// large diffs do not overflow int.
	/// </summary>
	public static long getServerTimeMsec()	{ return getUnixTimeMsec() - (long)_inst._serverTimeDiff * 1000; }
	// サーバ時刻差
	public static int getServerTimeDiff()	{ return _inst._serverTimeDiff; }
	// 引数で渡したサーバ時間からTimeDiffを設定し返す.
	public static int setServerTime(int svrTime)
	{ 
		// A svrTime of 0 is replaced by the device time, which makes the diff 0. Example: device
		// clock 1000 and server 990 give a diff of 10, after which getServerTime returns the
		// device time minus 10.
		if(svrTime == 0)
		{
			svrTime = getUnixTime();
		}
		_inst._serverTimeDiff = getUnixTime() - svrTime; return _inst._serverTimeDiff;
	}
	// ローカル時刻 サーバのPosixTimeを+して使用.
	public static int getUnixTime() { return (int)(DateTime.UtcNow - unixEpoch).TotalSeconds; }
	public static long getUnixTimeMsec() { return (long)(DateTime.UtcNow - unixEpoch).TotalMilliseconds; }
	// DateTimeからUnixTimeに変換.
	public static int getUnixTime(DateTime dt) { return (int)(dt - unixEpoch).TotalSeconds; }
	// 引数のUnix時刻を元にDateTime形式の構造体を返す.
	public static DateTime getDateTime(int unixTime) { return new DateTime(((long)unixTime + 32400) * (long)10000000 + unixEpoch.Ticks); }
	
	// Unix時刻を日付文字列に変換して返す処理
	public static string getTimeString(int unixTime, bool showSecond)
	{
		// The fields come from getDateTime, which adds a fixed 32400 seconds before converting.
		// Output is yyyy/MM/dd HH:mm, zero-padded, with :ss added when showSecond is true.
		DateTime dt = getDateTime(unixTime);
		string str = string.Format("{0:D4}/{1:D2}/{2:D2} {3:D2}:{4:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute);
		if(showSecond)
		{
			str += string.Format(":{0:D2}", dt.Second);
		}
		return str;
	}

	// 引数で渡した時刻から現在時刻までの差分を文字列で返します
	// isFutureがtrue の場合は 未来方向にある時の語尾「began」
	//            falseの場合は 過去方向にある時の語尾「ago」
	public static string getDiffTime(int unixTime, bool isFuture) 
	{
		// A positive diff means unixTime is in the past. For future times 60 is subtracted first
		// so the minute count rounds up: 30 seconds ahead becomes -90, which shows as 1 minute
		// instead of 0.
		int diff = getServerTime() - unixTime;
		if(diff < 0)
		{
			diff -= 60;	// 繰り上がり対策
		}
		string timeStr;
		int minute = Mathf.Abs(diff) / 60;
		// Over 1440 minutes shows whole days, 60 or more shows whole hours, and anything less
		// shows minutes. Example: 1500 minutes shows 1 day, and exactly 1440 shows 24 hours.
		if(minute > 60 * 24) // 1日超
		{
			timeStr = (minute/(60*24)) + Localization.instance.Get("ID_UI_DAY");
		}
		else if(minute >= 60) // 60分超
		{
			timeStr = (minute/60) + Localization.instance.Get("ID_UI_TIME");
		}
		else
		{
			timeStr = minute + Localization.instance.Get("ID_UI_MINUTE");
		}

		// For a past time, isFuture false returns the elapsed text with the ID_UI_BEFORE suffix,
		// and isFuture true returns ID_UI_SOON. For a future time, isFuture true returns
		// ID_UI_AFTER before the text, and isFuture false returns ID_UI_NOW.
		if(diff >= 0)
		{
			if(isFuture)
			{
				return Localization.instance.Get("ID_UI_SOON");
			}
			else
			{
				return timeStr + Localization.instance.Get("ID_UI_BEFORE");
			}
		}
		else
		{
			if(isFuture)
			{
				return Localization.instance.Get("ID_UI_AFTER") + timeStr;
			}
			else
			{
				return Localization.instance.Get("ID_UI_NOW");
			}
		}
	}
	
    /// デバッグ用
	public static void loadTipsData(TextAsset tipsText)
	{
		// A null asset does nothing. Otherwise tips is cleared after the JSON is parsed and before
		// the daTips_ built from it adds its entries, so earlier tips are not kept alongside the
		// new ones.
		if(tipsText == null){
			return;
		}
		
		string txt = Encoding.UTF8.GetString(tipsText.bytes);
		{
         	Dictionary<string, System.Object> dic = MiniJSON.Json.Deserialize(txt) as Dictionary<string, System.Object>;
         	tips.clear();
         	daTips_ item = new daTips_();
         	// JSONパース.
         	MiniJSON.Json.ToObject(item, dic);
			item.AddToObject(tips);
		}
	}
}
