/*
 * Keeps, for each saved party formation, a list of MemberData entries that covers every owned
 * card. Each entry is tagged as main member, sub member, unformed character or special card, and
 * from these lists the class builds filtered and sorted card lists, supporter candidates,
 * composition and sell selections, and the form arrays for a formation change. The constructor
 * builds all lists from DataManager's player cards and forms. Edits such as ChangeTypeParty and
 * RemoveFromParty rewrite entries, then ResetPartyMember copies the list order back into the
 * PartyForm array held in _forms. Sort and filter choices live in shared static state: FilterCards
 * and setSortListType set a list mode that SortCards reads next, so filtering has to run before
 * sorting. Supporter selection reads the static _supporterBase that SetSupportTarget stores.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// パーティ編成、所持キャラ関連の情報を管理
/// </summary>
public class PartyManager
{
	//----------------sort & filter---------------------------------------------------------

	// 並び替え用タイプ
    public enum SortType
    {
        // 取得順
        Default,

        // GET時系列
        GetOrder,

        // REAR
        Rarity_High,

        // REAR
        Rarity_Low,

        // COST
        Cost_High,

        // COST
        Cost_Low,

        // LV
        Lv_High,

		// LV
        Lv_Low,

        // HP
        HP_High,

        // ATK
        Atk_High,

        // 名前順
        Name,

        // カード所持枚数順(降順)
        CardNum_High,

        // 売却金額順(降順)
        SellValue_High,

        // 売却金額順(昇順)
        SellValue_Low,

        // Max
        Max
    }

	// 絞込み用タイプ
    public enum FilterType
    {
        // 無し
        None,

        // キャラカードのみ
        CharaOnly,
        
        // 剣士
        Warrior,
        
        // 盾役
        Shield,

        // 弓士
        Archery,

        // 魔術師
        Wizard,

        // 神官
        Healer,

        // 限界突破済みのキャラをフィルタリング
        LimitBreak,

        // 強化中のキャラをフィルタリング
        CharaRein,
        
        // 武器強化中をフィルタリング
        WeaponRein,

        // 武器進化中をフィルタリング
        WeaponEvo,

        // 武器溶解中をフィルタリング
        WeaponSmelt,

        // 刀剣装備キャラのみ
        Weapon_Type0,
        
        // 両手斧装備キャラのみ
        Weapon_Type1,

        // 稀硬鈍器装備キャラのみ
        Weapon_Type2,

        // 弓矢弓器械装備キャラのみ
        Weapon_Type3,

        // 邪古書装備キャラのみ
        Weapon_Type4,

        // 聖天書装備キャラのみ
        Weapon_Type5,

        // 徒手空拳装備キャラのみ
        Weapon_Type6,

        // 銃器装備キャラのみ
        Weapon_Type7,

        // ライフル砲装備キャラのみ
        Weapon_Type8,

        // ★5だけ表示
        Rarity_5,

        // ★4だけ表示
        Rarity_4,

        // ★3だけ表示
        Rarity_3,

        // ★2だけ表示
        Rarity_2,

        // ★1だけ表示
        Rarity_1,

        // サトリカードのみ
        NotSatori,

        // 声優
        VoiceActor,

        // 絵師
        GraphicDesigner,

        // Max
        Max
    }

	// 絞込み+並び替えソート
	public enum eSortListType
	{
		/// <summary>
		/// kNormal makes SortCards sort by SortType. kVoiceActor and kGraphicDesigner make it treat
		/// the sort value as an index into the voice actor or illustrator name list and keep only
		/// the cards matching that name.
		/// </summary>
		kNormal,
		kVoiceActor,
		kGraphicDesigner,
	}

	/// <summary>
	/// Shared by every instance. setSortListType and FilterCards write it; sortTextArray,
	/// getCardSortIndex, setCardSortIndex and SortCards read it, so the last filter applied decides
	/// how the next sort and the next saved sort index are interpreted.
	/// </summary>
	static private eSortListType	_kSortListType = eSortListType.kNormal;

	static public eSortListType sortListType
    {
		get { return _kSortListType;}
		private set { }
    }

	// 絞り込みの種類でソート方法を切り換える
	static public void setSortListType( FilterType filter_type )
    {
		// VoiceActor and GraphicDesigner switch to their name modes. Every other filter value,
		// None included, resets the shared mode to kNormal, so picking an ordinary filter leaves
		// the name modes.
		switch( filter_type )
		{
		default:					_kSortListType = eSortListType.kNormal;				break;		// 通常並び替え
		case FilterType.VoiceActor:			_kSortListType = eSortListType.kVoiceActor;			break;		// 声優別で並び替え
		case FilterType.GraphicDesigner:	_kSortListType = eSortListType.kGraphicDesigner;	break;		// 絵師別で並び替え
		}
    }

	// 絞り込みから絵師、声優の場合ソート方法を変更する
	static public eSortListType getSortListType( FilterType filter_type )
	{
		// Same mapping as setSortListType but with no side effect, for callers that only need to
		// know which mode a filter would select.
		switch( filter_type )
		{
		default:					return eSortListType.kNormal;			// 通常並び替え
		case FilterType.VoiceActor:			return eSortListType.kVoiceActor;		// 声優別で並び替え
		case FilterType.GraphicDesigner:	return eSortListType.kGraphicDesigner;	// 絵師別で並び替え
		}
	}

	// 声優リスト
	static private string[]				_sortVoiceActorList = null;
	// 絵師リスト
	static private string[]				_sortGraphicDesignerList = null;

	/// <summary>
	/// Filled by makeVoiceActorList in the constructor. It stays null until a PartyManager has been
	/// constructed, and it is not rebuilt when the current party changes.
	/// </summary>
	static public string[] sortVoiceActorList
    {
		get { return _sortVoiceActorList; }
		private set { }
    }

	/// <summary>
	/// Filled by makeGraphicDesignerList in the constructor, sorted by name, with the same lifetime
	/// as sortVoiceActorList.
	/// </summary>
	static public string[] sortGraphicDesignerList
	{
		get { return _sortGraphicDesignerList; }
		private set { }
	}

	// ソートの文字
	static public string[] sortTextArray
	{
		get
		{
			// In the name modes this returns the same arrays that sort_voice_actor and
			// sort_graphic_designer index into, so position n of the returned array is the name
			// that sort index n selects.
			switch( sortListType )
			{
			case eSortListType.kVoiceActor:		return _sortVoiceActorList;
			case eSortListType.kGraphicDesigner:return _sortGraphicDesignerList;
			default:break;
			}
			return _sortTypeTxt;
		}
		private set { }
	}

	// プレイヤー所持中キャラリストのソートの説明文字
    static public readonly string[] _sortTypeTxt = { 
        Localization.instance.Get("ID_UI_SORT_0"),	//LV
		Localization.instance.Get("ID_UI_SORT_1"),	//HP
		Localization.instance.Get("ID_UI_SORT_2"),	//ATK
		Localization.instance.Get("ID_UI_SORT_3"),	//入手順
		Localization.instance.Get("ID_UI_SORT_4"),	//所持枚数
		Localization.instance.Get("ID_UI_SORT_5"),	//COST
		Localization.instance.Get("ID_UI_SORT_6"),	//★
		Localization.instance.Get("ID_UI_SORT_7"),	//名前順
		Localization.instance.Get("ID_UI_SORT_8"),	//売却価値順
		Localization.instance.Get("ID_UI_SORT_10"),	//入手順
		Localization.instance.Get("ID_UI_SORT_12"),	//名前順
		Localization.instance.Get("ID_UI_SORT_13"),	//所持枚数
		Localization.instance.Get("ID_UI_SORT_15"),	//売却価値順
        Localization.instance.Get("ID_UI_SORT_16")	//１パーティ
    };

	// プレイヤー所持中キャラリストのフィルタタイプの説明文字
    static public readonly string[] _filterTypeTxt = {
        Localization.instance.Get("ID_UI_FILTER_0"),	//全表示
		Localization.instance.Get("ID_UI_FILTER_1"),	//キャラのみ
		Localization.instance.Get("ID_UI_FILTER_2"),	//クラス別（戦士）
		Localization.instance.Get("ID_UI_FILTER_3"),	//クラス別（盾役）
		Localization.instance.Get("ID_UI_FILTER_4"),	//クラス別（弓士）
		Localization.instance.Get("ID_UI_FILTER_5"),	//クラス別（魔術師）
		Localization.instance.Get("ID_UI_FILTER_6"),	//クラス別（神官）
		Localization.instance.Get("ID_UI_FILTER_7"),	//限界突破済キャラ
		Localization.instance.Get("ID_UI_FILTER_8"),	//強化中のキャラ
		Localization.instance.Get("ID_UI_FILTER_9"),	//武器強化中
		Localization.instance.Get("ID_UI_FILTER_10"),	//武器進化中
		Localization.instance.Get("ID_UI_FILTER_24"),	//武器溶解中
		Localization.instance.Get("ID_UI_FILTER_11"),	//装備武器種別（刀剣）
		Localization.instance.Get("ID_UI_FILTER_12"),	//装備武器種別（両手斧）
		Localization.instance.Get("ID_UI_FILTER_13"),	//装備武器種別（棍棒）
		Localization.instance.Get("ID_UI_FILTER_14"),	//装備武器種別（弓矢）
		Localization.instance.Get("ID_UI_FILTER_15"),	//装備武器種別（邪古書）
		Localization.instance.Get("ID_UI_FILTER_16"),	//装備武器種別（刹天書）
		Localization.instance.Get("ID_UI_FILTER_17"),	//装備武器種別（体技）
		Localization.instance.Get("ID_UI_FILTER_18"),	//装備武器種別（銃器）
		Localization.instance.Get("ID_UI_FILTER_19"),	//装備武器種別（槍）
		"只显示★５",
		"只显示★４",
		"只显示★３",
		"只显示★２",
		"只显示★１",
		Localization.instance.Get("ID_UI_FILTER_22"),	//サトリ除外
		Localization.instance.Get("ID_UI_FILTER_20"),	//声优
		Localization.instance.Get("ID_UI_FILTER_21"),	//绘师
    };


	// ヘルパーソートの並び替え説明文字(短い）
    static public readonly string[] _supFilterTxt = { 
		"全部",
		"相同职业",
		"同所属",
		"相同职业/相同所属",
		"可以选择"
	};

	// ヘルパーソートの並び替え説明文字(長い）
    static public readonly string[] _supFilterTxt_Long = { 
		"全部显示",
		"只显示相同职业",
		"只显示相同所属",
		"只显示相同职业/相同所属",
		"只显示可以选择的",
	};


	// ヘルパーの並び替えオプション(短い）
    static public readonly string[] _supSortTxt = { 
        "等级",
        "COST高",
        "COST低",
        "能力",
        "攻击力",
        "HP"
    };

	// ヘルパーの並び替えオプション(長い）
    static public readonly string[] _supSortTxt_Long = { 
		"等级由高到低",
		"COST由高到低",
		"COST由低到高",
		"能力由高到低",
		"攻击力上升率由高到低",
		"HP的上升率由高到低"
    };

	// 並び替え
	static private SortType[]		_cardSortType = 
		{
			SortType.Default,
			SortType.Default,
			SortType.Default,
			SortType.GetOrder,					// 最近GETしたキャラから表示
			SortType.GetOrder,					// 最近GETしたキャラから表示
	    };
	// 声優並び替え保存
	static private int[] 				_cardSortType_VoiceActor = new int[(int)ListType.Max];
	// 絵師並び替え保存
	static private int[]				_cardSortType_GraphicDesigner = new int[(int)ListType.Max];

	// 能力値並び替え保存
	static private int[]				_cardSortType_AbilityType = new int[(int)ListType.Max];

	// 絞込み
	static public FilterType[]		_cardFilterType = new FilterType[(int)ListType.Max];
    //----------------sort & filter-end-----------------------------------------------------


	// メンバーデータクラス
    public class MemberData
    {
		// カードの情報
		private CardInfo cardInfo;

        // Card名
        public string		_cardName;

        // キャラクターのタイプ
        public CharacterType _type;

        // 合成用タイプ
        public ComposeType _composeType;

        // サポーターキャラ用カードのIdx
        public long _supporterCardIdx;

        // サポーターキャラID
        public int _supporterCharaId;

		// コンストラクター
		public MemberData( CardInfo info, CharacterType type, long supporterIdx )
		{
			// Used for formation entries. The compose type starts at None, the supporter card idx
			// is resolved to a character id by SetSupporter, and SetCardInfo caches the display
			// name used by the name sorts.
			_type = type;
			_composeType = ComposeType.None;
			SetSupporter( supporterIdx );
			SetCardInfo( info );
		}

		// コンストラクター
		public MemberData( CardInfo info, CharacterType type, ComposeType composeType )
		{
			// Used when an entry starts with a compose state. The -1 passed to SetSupporter leaves
			// the entry with no supporter.
			_type = type;
			_composeType = composeType;
			SetSupporter( -1 );
			SetCardInfo( info );
		}

		// カード情報
		public CardInfo _cardInfo
		{
			// Read-only so that SetCardInfo is the one place the card changes, which keeps
			// _cardName in step with it.
			get { return cardInfo; }
		}

		// キャラカード情報をセットする
		public void SetCardInfo( CardInfo info )
		{
			cardInfo = info;
			// The name is cached here because the name, voice actor and illustrator sorts compare
			// _cardName on every comparison instead of looking it up again.
			_cardName = getNameFromMemberData( info );
		}

		// サポーターデータセットする
		public void SetSupporter( long cardIdx )
		{
			_supporterCardIdx = cardIdx;

			// Only a positive idx is looked up. Example: idx 57 for an owned card keeps 57 and
			// stores that card's ID. Idx 57 for a card that is no longer owned becomes -1 with id
			// 0. Idx 0 or -1 is kept as given with id 0.
			if( _supporterCardIdx > 0 )
			{
				CardInfo supCardInfo = DataManager.user.player.GetCardInfoByIndex( _supporterCardIdx );
				if( supCardInfo != null )
				{
					_supporterCharaId = supCardInfo.ID;
				}
				else
				{
					// The supporter card is not in the player's card list any more, so the link is
					// cleared rather than kept as a dangling index.
					_supporterCardIdx = -1;
					_supporterCharaId = 0;
				}
			}
			else
			{
				_supporterCharaId = 0;
			}
		}

		// 星を取得
		public int GetRarity()
		{
			// Picks the master table by card type (character, character reinforce, weapon evolve,
			// weapon reinforce, limit break, weapon smelt) and returns that record's rarity.
			int cardId = _cardInfo.ID;

			if( _cardInfo.type == CardType.Chara )
			{
				charaParameter chara = DataManager.chara.get( cardId );
				if( chara != null ) { return chara.rarity; }
			}
			else if( _cardInfo.type == CardType.CharaReinforce )
			{
				charaReinParam cRein = DataManager.chara.getReinforce( cardId );
				if( cRein != null ) { return cRein.rarity; }
			}
			else if( _cardInfo.type == CardType.WeaponEvolve )
			{
				weaponEvolve wEvol = DataManager.weapon.getEvolve( cardId );
				if( wEvol != null ) { return wEvol.rarity; }
			}
			else if( _cardInfo.type == CardType.WeaponReinforce )
			{
				weaponReinforce wRein = DataManager.weapon.getReinforce( cardId );
				if( wRein != null ) { return wRein.rarity; }
			}
			else if( _cardInfo.type == CardType.CharaLimitBreak )
			{
				charaLimitBreakParam lb = DataManager.chara.getLimitBreak( cardId );
				if( lb != null ) { return lb.rarity; }
			}
			else if( _cardInfo.type == CardType.WeaponSmelt )
			{
				weaponSmelt smelt = DataManager.weapon.getSmelt( cardId );
				if( smelt != null ) { return smelt.rarity; }
			}
			// Reached for an unmatched card type or a failed lookup. Such cards count as rarity 1,
			// so the Rarity_1 filter lists them.
			return 1;
		}
    }


    /// <summary>
    /// Party and Sub mark the entries formed in that party. The constructor tags every other owned
    /// card None when it is a character card and SP for any other card type.
    /// </summary>
    public enum CharacterType
    {
        // 編成済み（プレイヤー用）
        Party = 0,

        // サブキャラ（プレイヤー用）
        Sub,

        // 該当しない
        None,

        // 特殊カードを使用中
        SP,

        // 最大数（数）
        Max,
    }

    /// <summary>
    /// Per-entry composition and sell marking. ChangeTypeCompose sets it, the Get/Reset compose
    /// methods read and clear it, and RemoveComposedCards drops the entries of one type; all of
    /// these work on the current party's list.
    /// </summary>
    public enum ComposeType
    {
        // 合成キャラ
        Base = 0,

        // 合成材料
        Resource,

        // 売却
        Sell,

        // 該当しない
        None,

        // 最大数（数）
        Max,
    }

    /// <summary>
    /// Used as the index into the per-list sort and filter caches and as the numeric suffix of
    /// their PlayerPrefs keys. Max sizes those arrays at five.
    /// </summary>
    public enum ListType
    {
        // パーティ選択キャラリスト
        Party_Select = 0,

        // その他の所持キャラリスト
        Party_Other,

        // 合成メイン素材リスト
        Compose_Base,

        // 合成が要求する追加のキャラリスト
        Compose_Resource,

        // 売却リスト
        Selling,

        // 最大数（数）
        Max,
    }

    /// <summary>
    /// Mapped to comparers by SortSupporter; Max and any other value fall back to newest card
    /// first.
    /// </summary>
    public enum SupportSortType
    {
        Lv = 0,
		Cost_High,
        Cost_Low,
		Rarity,
        Atk,
        Hp,
        Max,
    }

    /// <summary>
    /// Interpreted by FilterSupporter against the job and home of the character receiving the
    /// supporter.
    /// </summary>
    public enum SupportFilterType
    {
        None = 0,
        Job,
        Home,
        JobAndHome,
        Active,
        Max,
    }

    /// <summary>
    /// One list per formation slot, each with its own MemberData for every owned card. The same
    /// card therefore carries a different type and supporter in each party, and list order decides
    /// slot order for GetMainMemberArray and related methods.
    /// </summary>
    private List<MemberData>[]	_memberList = null;

    /// <summary>
    /// The card item the player picked for a change. GetPartySelectMember and the Default sort put
    /// it first; RemoveFromParty and ChangeTypeParty clear it once applied.
    /// </summary>
    private CardListItem _changeTarget;

    static public readonly string[] _noStr = { "I", "II", "III", "IV", "V" };

    //--------------------------------------------------------------------

    private int _compBaseID;
    /// <summary>
    /// Set on every formation or target change and cleared by ClearChangedFlgParty;
    /// _isOtherMemberChanged is set alongside it and cleared by ClearChangedFlgOther.
    /// </summary>
    private bool _isPartyMemberChanged;
    private bool _isOtherMemberChanged;
    /// <summary>
    /// Set by ResetPartyMember and ResetMainPartyList and reported by IsFormationChanged. After
    /// construction nothing in this class sets it back to false.
    /// </summary>
    private bool _needRegistParty;

    private int _mainPartyIdx;                  // 現在選択されているパーティの番号

    //--------------------------------------------------------------------
    
    private List<long> _curLockedCard;

    //--------------------------------------------------------------------

    private static MemberData _supporterBase = null;

    /// <summary>
    /// Created on first use by AddWeaponChangeList, which keeps at most one entry per card idx;
    /// makeChangeWeaponForm serialises it.
    /// </summary>
    private List<changeWeapon> _changeWeaponList;
    public struct changeWeapon {
        public long card_idx;
        public int  cur_weapon_idx;
    }

    

    /// <summary>
    /// Rebuilt on each call to IsLockMemberChanged and exposed through setLocked and setUnlocked,
    /// so that call has to come first.
    /// </summary>
    private List<long> _locked;
    private List<long> _unlocked;
    /// <summary>
    /// Per-party form copies that ResetPartyMember and ResetSupporterMember rewrite and setForm
    /// exposes.
    /// </summary>
    private PartyForm[] _forms;

    // 最大編成数
    static public readonly int _maxPartySetNum = 5;

    /// <summary>
    /// ヘルパーのスキル解禁Lv
    /// </summary>
    /// <remarks>ファイルを増やすのもどうかと思うので、ここに定義しています</remarks>
    static public readonly int _supporterReqLv = 40;

    /// <summary>
    /// コンストラクター（所持カードと編成情報からメンバーリストを作成する）
    /// </summary>
    public PartyManager()
    {
        // Every owned card ends up in every party list, so each list gets capacity for the whole
        // card array.
        CardInfo[] cards = DataManager.user.player.card;

        _memberList = new List<MemberData>[_maxPartySetNum];
        for (int i = 0; i < _maxPartySetNum; ++i)
        {
            _memberList[i] = new List<MemberData>(cards.Length);
        }

        // 現在のロック状態を保持
        _curLockedCard = new List<long>();
        // Snapshot of the lock state at construction. IsLockMemberChanged compares the live state
        // against it to find cards locked or unlocked since then.
        for (int i = 0; i < cards.Length; ++i)
        {
            if (cards[i].locked)
            {
                _curLockedCard.Add(cards[i].idx);
            }
        }

        _mainPartyIdx = DataManager.user.player.nowFormIdx;

        CardInfo card = null;
        int formedNum = 0;
        bool isFormed = false;

        // Indexed with the same partyIdx as _memberList, so the player may not have more forms
        // than _maxPartySetNum (five).
        _forms = new PartyForm[DataManager.user.player.forms.Length];
        for (int partyIdx = 0; partyIdx < _forms.Length; ++partyIdx)
        {
            formedNum = 0;
            PartyForm form = DataManager.user.player.GetPartyForm(partyIdx);
            // The copy goes into _forms, which later formation edits rewrite; the loops below
            // still read form, the value GetPartyForm returned.
            _forms[partyIdx] = form.DeepCopy();

            //メイン編成
            for (int i = 0; i < form.mainForm.Length; ++i)
            {
                // A negative card idx marks an empty slot and adds nothing, so the main entries in
                // the list are packed without gaps.
                if (form.mainForm[i] < 0) { continue; }

                card = DataManager.user.player.GetCardInfoByIndex(form.mainForm[i]);
                // A slot whose card idx is not found among owned cards is skipped, and later
                // members move up one position in list order.
                if (card != null)
                {
                    _memberList[partyIdx].Add(new MemberData(card, CharacterType.Party,
                                                            form.supMainForm[i]));
                    formedNum++;
                }
            }

            //サブ
            for (int i = 0; i < form.subForm.Length; ++i)
            {
                if (form.subForm[i] < 0) { continue; }

                card = DataManager.user.player.GetCardInfoByIndex(form.subForm[i]);
                if (card != null)
                {
                    _memberList[partyIdx].Add(new MemberData(card, CharacterType.Sub,
                                                            form.supSubForm[i]));
                    formedNum++;
                }
            }

            //編成されていないカード
            for (int i = 0; i < cards.Length; ++i)
            {
                isFormed = false;
                card = cards[i];
                // Main and sub entries were added first, so the first formedNum items of this list
                // are exactly the formed cards and the scan can stop there.
                for (int j = 0; j < formedNum; ++j)
                {
                    if (_memberList[partyIdx][j]._cardInfo.idx == card.idx)
                    {
                        isFormed = true;
                        break;
                    }
                }
                if (!isFormed)
                {
                    // Character cards become unformed members (None); every other card type
                    // becomes a special card (SP), which the party and supporter lists exclude.
                    if (card.type == CardType.Chara)
                    {
                        _memberList[partyIdx].Add(new MemberData(card, CharacterType.None, -1));
                    }
                    else
                    {
                        _memberList[partyIdx].Add(new MemberData(card, CharacterType.SP, -1));
                    }
                }
            }
        }

        _changeWeaponList = null;
        _changeTarget = null;
        _compBaseID = -1;
        _isPartyMemberChanged = false;
        _isOtherMemberChanged = false;
        _needRegistParty = false;
        _supporterBase = null;

        // The name lists are built once from the current party's entries. Every party list holds
        // the same cards, so the choice of list does not change the names found.
        makeVoiceActorList(_memberList[_mainPartyIdx]);
        makeGraphicDesignerList(_memberList[_mainPartyIdx]);
    }

	// 初期化
	static public void InitSortType()
	{
		// Party_Other and Selling start with newest first and the other lists with Default. Every
		// filter is cleared. PlayerPrefs is not touched, so saved choices still win on the next
		// getCardSortIndex and getCardFilterType call.
		for( int i=0; i<_cardSortType.Length; i++ )
		{
			if( i == (int)ListType.Party_Other || 
				i == (int)ListType.Selling ) {
				_cardSortType[i] = SortType.GetOrder;
			} else  {
				_cardSortType[i] = SortType.Default;
			}
		}

		for( int i=0; i<_cardFilterType.Length; i++ )
		{
			_cardFilterType[i] = FilterType.None;
		}
	}


    /// <summary>
    /// 並び替えの状態を取得する
    /// </summary>
    /// <param name="sort_list_type">並び替えリストのタイプ</param>
    /// <param name="list_type">並べ替えタイプ</param>
    /// <returns>並び替えの状態</returns>
    static public int getCardSortIndex( eSortListType sort_list_type, ListType list_type )
    {
        // Reads the in-memory cache for the given mode without consulting PlayerPrefs. An
        // out-of-range mode is treated as kNormal.
        int ret = 0;

        switch( sort_list_type )
        {
        default:
        case eSortListType.kNormal:				ret = (int)_cardSortType					[(int)list_type]; break;
        case eSortListType.kVoiceActor:			ret = _cardSortType_VoiceActor				[(int)list_type]; break;
        case eSortListType.kGraphicDesigner:	ret = _cardSortType_GraphicDesigner			[(int)list_type]; break;
        }

		return ret;
    }

    /// <summary>
    /// 並び替えの状態を取得する
    /// </summary>
    /// <param name="list_type">並び替えタイプ</param>
    /// <returns>並び替えの状態</returns>
    static public int getCardSortIndex(ListType list_type)
    {
		int ret = 0;

		switch( sortListType )
		{
		default:
			// Reads the saved choice from PlayerPrefs on every call. The key is "CardSortNormal_"
			// followed by TalrorixPlugin.PlayerPref and the list number.
			string PlayerPref = "CardSortNormal_" + TalrorixPlugin.PlayerPref + (int)list_type;

			// A saved value overwrites the cache so that the persisted choice wins over
			// InitSortType's defaults. Without a saved key the cached default is returned.
			if( PlayerPrefs.HasKey( PlayerPref ) ) {
				_cardSortType[(int)list_type] = (SortType)PlayerPrefs.GetInt( PlayerPref );
			}
			ret = (int)_cardSortType[(int)list_type];
			break;

			// Voice actor and illustrator choices are held in memory only and start at 0, the
			// first name in the sorted list.
			case eSortListType.kVoiceActor:			ret = _cardSortType_VoiceActor				[(int)list_type]; break;
			case eSortListType.kGraphicDesigner:	ret = _cardSortType_GraphicDesigner			[(int)list_type]; break;
		}
        
        return ret;
    }

    /// <summary>
    /// 並び替えの状態を設定する
    /// </summary>
    /// <param name="list_type">並び替えタイプ</param>
    /// <param name="index">並び替えの状態</param>
    static public void setCardSortIndex(ListType list_type, int index)
    {
		// In normal mode the value is both saved under the same key getCardSortIndex reads and
		// cached. The name modes keep it in memory only, so they are lost when the process ends.
		switch( sortListType )
		{
		default:
			PlayerPrefs.SetInt( "CardSortNormal_" + TalrorixPlugin.PlayerPref + (int)list_type, index );
			_cardSortType[(int)list_type] = (SortType)index;
			break;
		case eSortListType.kVoiceActor:			_cardSortType_VoiceActor			[(int)list_type] = index; break;
		case eSortListType.kGraphicDesigner:	_cardSortType_GraphicDesigner		[(int)list_type] = index; break;
		}

    }

	static public FilterType getCardFilterType(ListType list_type)
	{
        // Same key scheme as the sort index, with the CardFilter_ prefix.
        string PlayerPref = "CardFilter_" + TalrorixPlugin.PlayerPref + (int)list_type;

		if (PlayerPrefs.HasKey(PlayerPref)) {
			_cardFilterType[(int)list_type] = (FilterType)PlayerPrefs.GetInt( PlayerPref );

			// The cache is refreshed from PlayerPrefs before being returned. Without a saved key
			// None is returned and the cache is left as it is.
			return _cardFilterType[(int)list_type];
		}

		// 初期起動時のみ
		return FilterType.None;
	}

	static public void setCardFilterIndex(ListType list_type, int index)
	{
		// Persists the filter and updates the cache in one step so the next getCardFilterType
		// returns the same value.
		string PlayerPref = "CardFilter_" + TalrorixPlugin.PlayerPref + (int)list_type;
		
		PlayerPrefs.SetInt( PlayerPref, index );
		_cardFilterType[(int)list_type] = (FilterType)index;
	}

    /// <summary>
    /// ヘルパーのスキルが解禁されているか
    /// </summary>
    /// <returns>解禁されていればtrue</returns>
    static public bool IsSupporterSkillOpen()
    {
        return IsSupporterSkillOpen(false);
    }

    /// <summary>
    /// ヘルパーのスキルが解禁されているか
    /// </summary>
    /// <param name="checkCharaLv">解禁Lvに達したキャラの所持も確認する場合はtrue</param>
    /// <returns>解禁されていればtrue</returns>
    static public bool IsSupporterSkillOpen(bool checkCharaLv)
    {
        // Open when area info 3 exists, is enabled and is not capped. With checkCharaLv true the
        // player must also own a character card at level 40 (_supporterReqLv) or higher.
        daAreaInfo areaInfo = DataManager.map.getAreaInfo(3);
        if (areaInfo != null && areaInfo.enable && !areaInfo.isCapped)
        {
            if (!checkCharaLv) { return true; }

            CardInfo[] cards = DataManager.user.player.card;
            for (int i = 0; i < cards.Length; ++i)
            {
                if (cards[i].type != CardType.Chara) { continue; }
                // The first qualifying character ends the search; non-character cards are skipped
                // above.
                if (cards[i].lv >= _supporterReqLv) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// 声优列表作成
    /// </summary>
    /// <param name="org">対象の成员列表</param>
	private void makeVoiceActorList( List<MemberData> org )
	{
		// Collects the distinct voice artist names of character cards. Null and empty names are
		// skipped, so cards without a voice artist never appear under any name.
		Dictionary<string,List<MemberData>> dictionary = new Dictionary<string, List<MemberData>>();
		MemberData data = null;

		for( int i=0; i<org.Count; ++i )
		{
			data = org[i];

			if( data._cardInfo.type != CardType.Chara ) continue;

			int characterId = data._cardInfo.ID;
			charaParameter cParam = DataManager.chara.@get( characterId );

			string voiceact = cParam.voice_artist;
			if( voiceact != null && voiceact.Length > 0 )
			{
				bool contain_key = dictionary.ContainsKey( voiceact );
				if( !contain_key ) {
					dictionary.Add( voiceact, new List<MemberData>() );
				}

				List<MemberData> list = dictionary[voiceact];

				if( list == null )
				{
					list = new List<MemberData>();
					dictionary.Add( voiceact, list );
				}

				list.Add( data );
			}
		}

		// Only the dictionary keys are copied out, one per distinct name, so the array holds no
		// duplicates.
		_sortVoiceActorList = new string[dictionary.Keys.Count];

		int count = 0;

		foreach( var key in dictionary.Keys )
		{
			_sortVoiceActorList[count] = key;
			count++;
		}

		// Sorted with string.CompareTo, which follows the current culture's ordering, so index n
		// means the same name to sortTextArray and to sort_voice_actor.
		System.Array.Sort< string >( _sortVoiceActorList,
									( string x, string y ) => { return x.CompareTo( y ); } );
	}

    /// <summary>
    /// 绘师列表作成
    /// </summary>
    /// <param name="org">対象の成员列表</param>
	private void makeGraphicDesignerList( List<MemberData> org )
	{
		// Same procedure as makeVoiceActorList, keyed by the illustrator name and filling
		// _sortGraphicDesignerList.
		Dictionary<string,List<MemberData>>	dictionary = new Dictionary<string, List<MemberData>>();
		MemberData data = null;

		for( int i=0; i<org.Count; ++i )
		{
			data = org[i];

			if( data._cardInfo.type != CardType.Chara ) continue;

			int characterId = data._cardInfo.ID;
			charaParameter cParam = DataManager.chara.@get( characterId );

			string illustration = cParam.illustrator;
			if( illustration != null && illustration.Length > 0 )
			{
				bool contain_key = dictionary.ContainsKey( illustration );
				if( !contain_key ) {
					dictionary.Add( illustration, new List<MemberData>() );
				}

				List<MemberData> list = dictionary[illustration];

				if( list == null )
				{
					list = new List<MemberData>();
                    dictionary.Add( illustration, list );
				}

				list.Add( data );
			}
		}

		_sortGraphicDesignerList = new string[dictionary.Keys.Count];

		int count = 0;

		foreach( var key in dictionary.Keys )
		{
			_sortGraphicDesignerList[count] = key;
			count++;
		}

		System.Array.Sort< string >( _sortGraphicDesignerList,
									( string x, string y ) => { return x.CompareTo( y ); } );
	}

    /// <summary>
    /// 所有カード数取得
    /// </summary>
    /// <returns>カード数</returns>
    public int GetTotalCardNum()
    {
        // Counts every entry of the current party's list, special cards included, which equals the
        // number of owned cards loaded at construction minus any removed by RemoveComposedCards.
        return _memberList[_mainPartyIdx].Count;
    }

    /// <summary>
    /// 当前选中的编成编号
    /// </summary>
    public int MainPartyIdx
    {
        get { return _mainPartyIdx; }
    }

    /// <summary>
    /// 全てのカードを取得
    /// </summary>
    /// <param name="sort">ソート種類</param>
    /// <param name="filter">フィルタ種類</param>
    /// <returns>カードリスト</returns>
    public List<MemberData> GetAllCards(SortType sort, FilterType filter)
    {
        // Copies the list so that filtering and sorting never reorder _memberList itself.
        List<MemberData> ret = new List<MemberData>();

        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            ret.Add(_memberList[_mainPartyIdx][i]);
        }
        
		// Sets the shared list mode from the filter before FilterCards and SortCards run, so a
		// None filter still resets the mode to normal.
		setSortListType( filter );

		// フィルタ使用中のみ抽出データを取得する
		if( filter != FilterType.None ) ret = FilterCards(ref ret, filter);

        // An empty result becomes null before sorting, so callers must handle null rather than an
        // empty list.
        if (ret.Count == 0) { return null; }

        SortCards(ref ret, sort, _mainPartyIdx);

        return ret;
    }


    /// <summary>
    /// 指定したcardIdxのMemberDataを取得
    /// </summary>
    /// <param name="cardIdx">ユーザーデータをユニーク判定したID</param>
    /// <param name="partyIdx">ユーザーの編集ID（0～4）</param>
    /// <returns>该当するmemberData（該当なしの場合はnull）</returns>
    public MemberData GetMemberDataFromIndex(long cardIdx, int partyIdx)
    {
        // Negative idx means empty slot or no supporter and returns null without scanning.
        if (cardIdx < 0) { return null; }
        List<MemberData> list = _memberList[partyIdx];
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i]._cardInfo.idx == cardIdx)
        {
                return list[i];
        }
		}
        return null;
    }

    /// <summary>
    /// パーティのメインメンバーカードidxを配列で取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    public long[] GetMainMemberArray(int partyIdx)
    {
        // Party entries are copied in list order into four slots, and unused slots stay -1. The
        // list must not hold more than four Party entries, since that would overrun the array.
        long[] ret = {-1, -1, -1, -1};

        int idx = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party)
            {
                ret[idx++] = _memberList[partyIdx][i]._cardInfo.idx;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// パーティのサブキャラカードidxを配列で取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    public long[] GetSubMemberArray(int partyIdx)
    {
        // Same as GetMainMemberArray for the two sub slots, in list order with -1 padding.
        long[] ret = {-1, -1};
        int idx = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                ret[idx++] = _memberList[partyIdx][i]._cardInfo.idx;
            }
        }
        
        return ret;

    }

    /// <summary>
    /// パーティのメインメンバーサポーターカードidxを配列で取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    public long[] GetSupMainMemberArray(int partyIdx)
    {
        // Supporter card idx of each main member, in the same order as GetMainMemberArray, so slot
        // n of both arrays refer to the same member.
        long[] ret = {-1, -1, -1, -1};

        int idx = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party)
            {
                ret[idx++] = _memberList[partyIdx][i]._supporterCardIdx;
            }
        }
        
        return ret;
    }
    
    /// <summary>
    /// パーティのサブメンバーサポーターカードidxを配列で取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    public long[] GetSupSubMemberArray(int partyIdx)
    {
        // Supporter card idx of each sub member, aligned with GetSubMemberArray.
        long[] ret = {-1, -1};
        
        int idx = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                ret[idx++] = _memberList[partyIdx][i]._supporterCardIdx;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// パーティメンバー取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    /// <returns>パーティに属するカードリスト or null（非該当時）</returns>
    public List<MemberData> GetPartyMember(int partyIdx)
    {
        // Returns the main members in list order, which is slot order, or null when the party has
        // no main member.
        List<MemberData> ret = new List<MemberData>();
        
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party)
            {
                ret.Add(_memberList[partyIdx][i]);
            }
        }
        if (ret.Count == 0) { return null; }
        return ret;
    }

    /// <summary>
    /// パーティの人数を数える
    /// </summary>
    /// <param name="partyIdx">パーティIDX</param>
    /// <returns></returns>
    public int GetPartyMemberNum(int partyIdx)
    {
        int count = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party)
            {
                ++count;
            }
        }
        
        return count;
    }

    /// <summary>
    /// サブパーティメンバー取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    /// <returns>サブパーティに属するカードリスト or null（非該当時）</returns>
    public List<MemberData> GetSubMember(int partyIdx)
    {
        // Returns the sub members in list order, or null when there are none.
        List<MemberData> ret = new List<MemberData>();
        
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                ret.Add(_memberList[partyIdx][i]);
            }
        }
        if (ret.Count == 0) { return null; }
        return ret;
    }

    /// <summary>
    /// サブパーティの人数を数える
    /// </summary>
    /// <param name="partyIdx">パーティIDX</param>
    /// <returns></returns>
    public int GetSubMemberNum(int partyIdx)
    {
        int count = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                ++count;
            }
        }
        
        return count;
    }

    /// <summary>
    /// パーティ用のキャラカードデータを取得
    /// </summary>
    /// <param name="partyIdx">パーティインデックス</param>
    /// <param name="sort">ソート種類</param>
    /// <param name="filter">フィルタ種類</param>
    /// <returns>指定した条件に当てはまるリスト or null（非該当時）</returns>
    public List<MemberData> GetPartySelectMember(int partyIdx, SortType sort, FilterType filter)
    {
        // Special cards are left out. The current change target is held aside so that filtering
        // cannot remove it and it can be put back in front after sorting.
        List<MemberData> ret = new List<MemberData>();
        MemberData changeTgt = null;

        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.SP) { continue; }
            if (_changeTarget != null && _changeTarget.GetCardInfo() != null &&
                _changeTarget.GetCardInfo().idx == _memberList[partyIdx][i]._cardInfo.idx)
            {
                changeTgt = _memberList[partyIdx][i];
            }
            else
            {
                ret.Add(_memberList[partyIdx][i]);
            }
        }

        setSortListType( filter );

		// フィルタ使用中のみ抽出データを取得する
        if (filter != FilterType.None) ret = FilterCards(ref ret, filter);
        // When the filter leaves nothing, null is returned even if a change target was held aside.
        if (ret.Count == 0) { return null; }

        SortCards(ref ret, sort, partyIdx);
        if (changeTgt != null)
        {
            // The change target goes to the front after sorting so it stays first whatever order
            // the sort chose.
            ret.Insert(0, changeTgt);
        }
        return ret;
    }
    
    /// <summary>
    /// パーティに未編成のキャラカードデータを取得
    /// </summary>
    /// <param name="partyIdx">パーティインデックス</param>
    /// <param name="sort">ソート種類</param>
    /// <param name="filter">フィルタ種類</param>
    /// <returns>指定した条件に当てはまるリスト or null（非該当時）</returns>
    public List<MemberData> GetOtherMember(int partyIdx, SortType sort, FilterType filter)
    {
        // Keeps every entry that is neither main nor sub in this party, special cards included,
        // then filters and sorts them.
        List<MemberData> ret = new List<MemberData>();
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type != CharacterType.Party &&
                _memberList[partyIdx][i]._type != CharacterType.Sub)
            {
                ret.Add(_memberList[partyIdx][i]);
            }
        }

        setSortListType( filter );

		// フィルタ使用中のみ抽出データを取得する
        if (filter != FilterType.None) ret = FilterCards(ref ret, filter);
        if (ret.Count == 0) { return null; }

        SortCards(ref ret, sort, partyIdx);
        return ret;
    }

    /// <summary>
    /// サポーター選択用の一覧を取得する
    /// </summary>
    /// <param name="sort">並べ替え</param>
    /// <param name="filter">絞り込み</param>
    /// <returns>絞り込みできたリスト</returns>
    public List<MemberData> GetSupporterList(SupportSortType sort, SupportFilterType filter, int curPartyIdx)
    {
        // Candidates are split into level 40+ (active) and lower (inactive) groups, each filtered
        // and sorted on its own, then joined with the active group first.
        List<MemberData> activeCards = new List<MemberData>();
        List<MemberData> inactiveCards = new List<MemberData>();

        long mainTgtIdx = -1;

        // サポーター付けるキャラ（メインキャラ選択時のキャラ）は除外する
        MemberData mainTgtData = null;
        charaParameter mainTgtCharaParam = null;
        long mainTgtSupIdx = -1;
        if (_supporterBase != null)
        {
            mainTgtIdx = _supporterBase._cardInfo.idx;

            // The base is looked up again in curPartyIdx so that its supporter and character data
            // come from that party's entry.
            mainTgtData = GetMemberDataFromIndex(mainTgtIdx, curPartyIdx);
            if (mainTgtData != null)
            {
                mainTgtCharaParam = DataManager.chara.get(mainTgtData._cardInfo.ID);
                mainTgtSupIdx = mainTgtData._supporterCardIdx;
            }
        }
        long svrIdx = -1;
        MemberData mainSelectMember = null;

        // Candidates come from the current party's list, while the exclusions and filters are
        // computed for curPartyIdx.
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._type == CharacterType.SP) { continue; }
            svrIdx = _memberList[_mainPartyIdx][i]._cardInfo.idx;
            // The character receiving the supporter cannot support itself.
            if (mainTgtIdx > 0 && svrIdx == mainTgtIdx) { continue; }
            
            // Its current supporter is pulled out here and later placed at the very top,
            // unaffected by filter and sort.
            if (mainTgtSupIdx > 0 && svrIdx == mainTgtSupIdx)
            {
                mainSelectMember = _memberList[_mainPartyIdx][i];
                continue;
            }

            if( _memberList[_mainPartyIdx][i]._cardInfo.lv < _supporterReqLv)
            {
                inactiveCards.Add(_memberList[_mainPartyIdx][i]);
            }
            else
            {
                activeCards.Add(_memberList[_mainPartyIdx][i]);
            }
        }

		// フィルタ使用中のみ抽出データを取得する
		if( filter != SupportFilterType.None && mainTgtData != null &&
            mainTgtCharaParam != null )
		{
			// Filtering is skipped when the base or its character data is missing, because job and
			// home come from that character.
			activeCards = FilterSupporter( ref activeCards, filter,
										mainTgtCharaParam.jobtype, mainTgtCharaParam.home, curPartyIdx );

			inactiveCards = FilterSupporter( ref inactiveCards, filter,
										mainTgtCharaParam.jobtype, mainTgtCharaParam.home, curPartyIdx );
		}

        //ソートは有効と無効、それぞれに対して実行する(メインキャラは動かさない）
        if (activeCards.Count  > 0) { SortSupporter(ref activeCards,  sort); }
        if (inactiveCards.Count > 0) { SortSupporter(ref inactiveCards, sort); }

        //１つにまとめて有効なのを上に持ってくる
        for (int i = 0; i < inactiveCards.Count; ++i)
        {
            activeCards.Add(inactiveCards[i]);
        }

        // The current supporter is inserted last so it ends up at index 0 ahead of every active
        // candidate.
        if (mainSelectMember != null)
        {
            activeCards.Insert(0, mainSelectMember);
        }
        
        return activeCards;
    }

    /// <summary>
    /// 合成ベースキャラを取得する
    /// </summary>
    /// <param name="sort">並べ替え</param>
    /// <param name="filter">絞り込み</param>
    /// <returns>絞り込みできたリスト</returns>
    public List<MemberData> GetComposeBaseList(SortType sort, FilterType filter)
    {
        // Special cards are excluded, so only character cards can be chosen as the composition
        // base.
        List<MemberData> ret = new List<MemberData>();
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._type != CharacterType.SP)
            {
                ret.Add(_memberList[_mainPartyIdx][i]);
            }
        }

		setSortListType( filter );

		// フィルタ使用中のみ抽出データを取得する
		if( filter != FilterType.None ) ret = FilterCards( ref ret, filter );
        if (ret.Count == 0) { return null; }

        SortCards(ref ret, sort, _mainPartyIdx);
        return ret;
    }

    /// <summary>
    /// 合成段階でのキャラリストを取得する
    /// </summary>
    /// <param name="sort">並べ替え</param>
    /// <param name="filter">絞り込み</param>
    /// <returns>絞り込みできたリスト</returns>
    public List<MemberData> GetComposeCharaList(SortType sort, FilterType filter)
    {
        // Excludes the entry already marked Base so that the base cannot be picked as its own
        // material; special cards stay eligible.
        List<MemberData> ret = new List<MemberData>();
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType != ComposeType.Base)
            {
                ret.Add(_memberList[_mainPartyIdx][i]);
            }
        }

		setSortListType( filter );

		// フィルタ使用中のみ抽出データを取得する
		if( filter != FilterType.None ) ret = FilterCards( ref ret, filter );
        if (ret.Count == 0) { return null; }

        SortCards(ref ret, sort, _mainPartyIdx);
        return ret;
    }

    /// <summary>
    /// 合成に使う素材リストを取得する
    /// </summary>
    /// <returns>合成に使う素材リスト</returns>
    public MemberData[] GetComposeResources()
    {
        // Returns the Resource-marked entries of the current party in list order, or null when
        // none are marked.
        List<MemberData> resources = new List<MemberData>();

        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType ==
                ComposeType.Resource)
            {
                resources.Add(_memberList[_mainPartyIdx][i]);
            }
        }
        if (resources.Count == 0) { return null; }
        return resources.ToArray();
    }

    /// <summary>
    /// 合成に使う素材の枚数を取得する
    /// </summary>
    /// <returns>合成に使う素材の枚数</returns>
    public int GetComposeResourceNum()
    {
        // Counting version of GetComposeResources that avoids building an array.
        int num = 0;
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType ==
               ComposeType.Resource)
            {
                ++num;
            }
        }
        return num;
    }

    /// <summary>
    /// 売却リストを取得
    /// </summary>
    /// <returns>売却に選んでいるカード群</returns>
    public MemberData[] GetSellingCards()
    {
        // Returns the Sell-marked entries of the current party, or null when none are marked.
        List<MemberData> resources = new List<MemberData>();
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType == ComposeType.Sell)
            {
                resources.Add(_memberList[_mainPartyIdx][i]);
            }
        }
        if (resources.Count == 0) { return null; }
        return resources.ToArray();
    }

    /// <summary>
    /// 売却リストの枚数を取得
    /// </summary>
    /// <returns>枚数</returns>
    public int GetSellingCardNum()
    {
        int num = 0;

        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType == ComposeType.Sell)
            {
                ++num;
            }
        }
        return num;
    }

    /// <summary>
    /// 合成に使う素材のフラグをリセットする
    /// </summary>
    public void ResetComposeState()
    {
        // Clears every compose mark of the current party, the Base included; ResetResourceList
        // keeps the Base.
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            _memberList[_mainPartyIdx][i]._composeType = 
                                                    ComposeType.None;  
        }
    }

    /// <summary>
    /// 合成ベース以外の合成フラグをリセットする
    /// </summary>
    public void ResetResourceList()
    {
        // Clears Resource and Sell marks but leaves the Base entry marked, so the chosen base
        // survives a reset of the materials.
        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType ==
                                                    ComposeType.Base) { continue; }

            _memberList[_mainPartyIdx][i]._composeType = ComposeType.None;
        }
        return;
    }

    
    /// <summary>
    /// パーティの合計コストを取得
    /// </summary>
    /// <param name="partyIdx">ユーザーのパーティID</param>
    /// <returns>パーティの合計コスト</returns>
    public int GetTotalPartyCost(int partyIdx)
    {
        // Sums the character cost of each main and sub member plus the supporter cost of its
        // supporter character. Example: members costing 12 and 15, the first with a supporter of
        // sup_cost 4, give 31.
        int cost = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party ||
                _memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                charaParameter chara = DataManager.chara.get(
                                            _memberList[partyIdx][i]._cardInfo.ID);
                cost += chara.cost;
                if (_memberList[partyIdx][i]._supporterCharaId > 0)
                {
                    chara = DataManager.chara.get(_memberList[partyIdx][i]._supporterCharaId);
                    if (chara != null)
                    {
                        cost += chara.sup_cost;
                    }
                }
            }
        }
        return cost;
    }

    /// <summary>
    /// パーティに指定したキャラが編成されているか確認する
    /// </summary>
    /// <param name="partyIdx">部隊IDX</param>
    /// <param name="charaID">キャラクターのID</param>
    /// <returns>指定したキャラが編成されていたらtrue</returns>
    public bool IsExistInParty(int partyIdx, int charaID)
    {
        // A card counts as present when its ID matches a main or sub member directly or belongs to
        // the same character line according to IsSameCharacter.
        int tmpCharaID = 0;

        //メインとサブだけを抽出してチェックする
        for (int i = 0; i < _memberList[partyIdx].Count; i++)
        {
            if ((_memberList[partyIdx][i]._type != CharacterType.Party) &&
                (_memberList[partyIdx][i]._type != CharacterType.Sub)) { continue; }
            
            tmpCharaID = _memberList[partyIdx][i]._cardInfo.ID;
            if (tmpCharaID == charaID) { return true; }

            //同系統の場合にもtrueを返す
            if (IsSameCharacter(charaID, tmpCharaID)) return true;
        }
        return false;
    }

    /// <summary>
    /// パーティ内に指定したCardの救援が設定されているか確認する
    /// </summary>
    /// <param name="partyIdx">部隊IDX</param>
    /// <param name="cardIdx">キャラクターのCardIndex</param>
    /// <returns>指定したキャラが編成されていたらtrue</returns>
    public bool IsExistInSupporter(int partyIdx, long cardIdx)
    {
        // Matches the exact supporter card idx on main and sub entries; entries without a
        // supporter (idx 0 or less) are skipped.
        long tmpCardIdx = 0;

        //メインとサブだけを抽出してチェックする
        for (int i = 0; i < _memberList[partyIdx].Count; i++)
        {
            if ((_memberList[partyIdx][i]._type != CharacterType.Party) &&
                (_memberList[partyIdx][i]._type != CharacterType.Sub)) { continue; }

            tmpCardIdx = _memberList[partyIdx][i]._supporterCardIdx;
            
            if (tmpCardIdx <= 0) { continue; }
            if (tmpCardIdx == cardIdx) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Like IsExistInParty but for the supporters' character ids, so another copy or a related
    /// character already used as a supporter in the party also counts.
    /// </summary>
    public bool IsExistSameCharaInSupporter(int partyIdx, int charaID)
    {
        int supCharaId = 0;

        //メインとサブだけを抽出してチェックする
        for (int i = 0; i < _memberList[partyIdx].Count; i++)
        {
            if ((_memberList[partyIdx][i]._type != CharacterType.Party) &&
                (_memberList[partyIdx][i]._type != CharacterType.Sub)) { continue; }

            supCharaId = _memberList[partyIdx][i]._supporterCharaId;

            if (supCharaId <= 0) { continue; }
            if (supCharaId == charaID) { return true; }
            if (IsSameCharacter(charaID, supCharaId)) { return true; }
        }

        return false;

    }

    /// <summary>
    /// 指定したヘルパーのあるパーティからヘルパー基盤データを取得する
    /// </summary>
    /// <param name="partyIdx">部隊IDX</param>
    /// <param name="supporterIdx">ヘルパーキャラのIndex</param>
    /// <returns>指定したヘルパーを含んでいるパーティのMemberData</returns>
    public MemberData GetSupporterBase(int partyIdx, long supporterIdx)
    {
        // Returns the first entry of any type whose supporter idx matches. Called with -1 it
        // matches the first entry that has no supporter.
        for (int i = 0; i < _memberList[partyIdx].Count; i++)
        {
            if (_memberList[partyIdx][i]._supporterCardIdx == supporterIdx)
            {
                return _memberList[partyIdx][i];
            }
        }
        return null;
    }

    /// <summary>
    /// 同系キャラ判定
    /// </summary>
    /// <param name="cid1">キャラID</param>
    /// <param name="cid2">キャラID</param>
    /// <returns>同じ系統ならtrue、異なる系統ならfalse</returns>
    public bool IsSameCharacter(int cid1, int cid2)
    {
        // getSrcCharaId gives each id's source character. Two ids match when both sources are
        // positive and equal, or when one id is the other's source. Example: if getSrcCharaId(101)
        // is 100, IsSameCharacter(101, 100) is true through id1 == cid2.
        int id1 = DataManager.chara.getSrcCharaId(cid1);
        int id2 = DataManager.chara.getSrcCharaId(cid2);
        
        if (id1 > 0 && id2 > 0)
        {
            if (id1 == id2) { return true; }
        }

        if (cid1 == id2 || id1 == cid2) { return true; }
        
        return false;
    }

    /// <summary>
    /// 指定したCardが合成素材かどうかを判定する
    /// </summary>
    /// <param name="cardIdx">判定するカードのCardIndex</param>
    /// <returns>指定したカードが合成素材指定済みの場合はtrue、
    /// そうでない場合（合成ベースキャラも含む）はfalse</returns>
    public bool IsComposeResource(long cardIdx)
    {
        // Idx 0 is asserted invalid. The first entry with the idx decides the result, and an
        // unknown idx gives false.
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);

        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._cardInfo.idx != cardIdx) { continue; }
            return (_memberList[_mainPartyIdx][i]._composeType ==
                                                ComposeType.Resource) ? true : false;
        }

        return false;
    }
    
    /// <summary>
    /// 指定したCardが売却中かどうかを判定する
    /// </summary>
    /// <param name="cardIdx">判定するカードのCardIndex</param>
    /// <returns>指定したカードが売却指定済みの場合はtrue、
    /// そうでない場合はfalse</returns>
    public bool IsSellingCard(long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);

        for (int i = 0; i < _memberList[_mainPartyIdx].Count; ++i)
        {
            if (_memberList[_mainPartyIdx][i]._cardInfo.idx != cardIdx) { continue; }
            return (_memberList[_mainPartyIdx][i]._composeType ==
                                                ComposeType.Sell) ? true : false;
        }

        return false;
    }

    /// <summary>
    /// 対象の編成IDX内におけるメインキャラの並び位置を取得する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <param name="cardIdx">対象のCardIDX</param>
    /// <returns>メイン編成の場合0~3、該当なしの場合-1</returns>
    public int GetMainPartyIdx(int partyIdx, long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);
        
        // Counts Party entries in list order, so the result is the card's main slot, 0 to 3,
        // matching the position in GetMainMemberArray.
        int idx = -1;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Party)
            {
                ++idx;
                if (_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
                {
                    return idx;
                }
            }
        }
        
        return -1;
    }

    /// <summary>
    /// 対象の編成IDX内におけるサブキャラの並び位置を取得する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <param name="cardIdx">対象のCardIDX</param>
    /// <returns>サブ編成の場合4~5、該当なしの場合-1</returns>
    public int GetSubPartyIdx(int partyIdx, long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);
        
        int idx = -1;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._type == CharacterType.Sub)
            {
                ++idx;
                if (_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
                {
                    // Sub slots follow the four main slots, so the first sub member returns 4 and
                    // the second 5.
                    return idx + 4;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// キャラの編成区分を取得する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <param name="cardIdx">対象のCardIDX</param>
    /// <returns>指定された場所に該当するCharacterType</returns>
    public CharacterType GetCharaType(int partyIdx, long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);
        
        // An idx that is not in the list reports None, the same as an unformed character.
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
            {
                return _memberList[partyIdx][i]._type;
            }
        }
        
        return CharacterType.None;
    }


    /// <summary>
    /// パーティに編成されているか確認する
    /// </summary>
    /// <param name="cardIdx">カードインデックス</param>
    /// <returns>編成されていたらtrue</returns>
    public bool ExistInAnyPartyDeck(long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);
        
        // Each card appears once per party list, so the inner scan stops at the first match and
        // moves on to the next party when that entry is not formed.
        for (int i = 0; i < _memberList.Length; ++i)
        {
            for (int j = 0; j < _memberList[i].Count; ++j)
            {
                if (_memberList[i][j]._cardInfo.idx == cardIdx)
                {
                    if (_memberList[i][j]._type == CharacterType.Party ||
                        _memberList[i][j]._type == CharacterType.Sub)
                    {
                        return true;
                    }
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 全ての編成パーティ（メイン）に面してIdxのカードが編成されているか判定する
    /// </summary>
    /// <param name="cardIdx">カードIdx</param>
    /// <returns>指定したIdxのカードが編成されている場合はtrue</returns>
    public bool ExistInAnyMainMember(long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);

        for (int i = 0; i < _memberList.Length; i++)
        {
            for (int j = 0; j < _memberList[i].Count; j++)
            {
                if (_memberList[i][j]._cardInfo.idx == cardIdx)
                {
                    if (_memberList[i][j]._type == CharacterType.Party)
                    {
                        return true;
                    }
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 全ての編成パーティ（サブ）に面してIdxのカードが編成されているか判定する
    /// </summary>
    /// <param name="cardIdx">カードIdx</param>
    /// <returns>指定したIdxのカードが編成されている場合はtrue</returns>
    public bool ExistInAnySubMember(long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);

        for (int i = 0; i < _memberList.Length; i++)
        {
            for (int j = 0; j < _memberList[i].Count; j++)
            {
                if (_memberList[i][j]._cardInfo.idx == cardIdx)
                {
                    if (_memberList[i][j]._type == CharacterType.Sub)
                    {
                        return true;
                    }
                    break;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 全てのパーティに設定されているヘルパーのCardIdxかどうかを判定する
    /// </summary>
    /// <param name="cardIdx">対象Idx</param>
    /// <returns>指定したIdxのカードがヘルパーに設定されている場合はtrue</returns>
    public bool ExistInAnySupporterDeck(long cardIdx)
    {
        // Checks the supporter link of every entry in every party, whatever its type; the assert
        // requires a positive idx.
        DebugUtils.Assert(cardIdx > 0, "무효인 CardIndex로 지정되었습니다:" + cardIdx);

        for (int i = 0; i < _memberList.Length; i++)
        {
            for (int j = 0; j < _memberList[i].Count; j++)
            {
                if (_memberList[i][j]._supporterCardIdx == cardIdx)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 編成変更対象となるキャラを指定する
    /// </summary>
    /// <param name="target">対象のカード</param>
    public void SetChangeTarget(CardListItem target)
    {
        // The change flags are raised only when the target really changes, so selecting the same
        // card again does not trigger a refresh.
        if (_changeTarget != target)
        {
            _isPartyMemberChanged = true;
            _isOtherMemberChanged = true;
        }
        
        _changeTarget = target;
        return;
    }

    /// <summary>
    /// 編成変更対象となるキャラを取得する
    /// </summary>
    /// <returns>対象のカード</returns>
    public CardListItem GetChangeTarget()
    {
        return _changeTarget;
    }

    /// <summary>
    /// 編成変更対象の編成を解除する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <returns>外せたらtrue</returns>
    public bool RemoveFromParty(int partyIdx)
    {
        // The target's entry is removed and a fresh unformed entry for the same card is appended.
        // This drops its supporter and compose mark and moves it to the end of the list, so the
        // remaining members close up their slots.
        if (_changeTarget == null) { return false; }
        
        //外すCardと編成対象を入れ替える
        CharacterType type = _changeTarget.GetCharaType();
        int idx = GetMemberDataIdx(partyIdx, _changeTarget.GetCardInfo().idx);

        _memberList[partyIdx].RemoveAt(idx);
        _memberList[partyIdx].Add(new MemberData(_changeTarget.GetCardInfo(),
                                                    CharacterType.None, -1));
        // ResetPartyMember then copies the new list order into the party's form and raises the
        // change flags.
        ResetPartyMember(partyIdx);
        _changeTarget = null;
        
        return true;
    }

    /// <summary>
    /// 編成変更対象の編成を設定する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <param name="target">編成に設定する対象</param>
    /// <returns>設定できたらtrue</returns>
    public bool ChangeTypeParty(int partyIdx, CardListItem target)
    {
        // The change target marks the slot being edited and target is the card chosen for it. With
        // no card in the slot the chosen card is moved in; otherwise the two cards swap places.
        if (_changeTarget == null || target == null) { return false; }

        int toIdx = GetMemberDataIdx(partyIdx, target.GetCardInfo().idx);

        //外すCardと編成対象を入れ替える
        if (_changeTarget.GetCardInfo() == null)
        {
            //取っ替え
            _memberList[partyIdx].RemoveAt(toIdx);
            // Empty slot: the chosen card's entry is removed and re-added at the end with the
            // slot's type and its own supporter, which makes it the last main or sub member.
            _memberList[partyIdx].Add(new MemberData(target.GetCardInfo(),
                                                _changeTarget.GetCharaType(),
                                                target.GetMemberData()._supporterCardIdx));
        }
        else
        {
            int fromIdx = GetMemberDataIdx(partyIdx, _changeTarget.GetCardInfo().idx);
            var toMember = target.GetMemberData();
            var fromMember = _changeTarget.GetMemberData();

            var toCard = target.GetCardInfo();
            var toSupporter = toMember._supporterCardIdx;
            var fromCard = _changeTarget.GetCardInfo();

            // The slot's supporter follows its old card only when that card lands on another
            // formed entry. Example: swapping main A (supporter S) with unformed B puts B in A's
            // slot with B's supporter (-1), and A becomes unformed with -1, so S is released.
            long fromSupporter = -1;
            if (toMember._type == CharacterType.Party || toMember._type == CharacterType.Sub)
            {
                fromSupporter = fromMember._supporterCardIdx;
            }
            // Card info is swapped in place and each entry keeps its _type, so the cards trade
            // positions without changing list order.
            _memberList[partyIdx][fromIdx].SetCardInfo(toCard);
            _memberList[partyIdx][fromIdx].SetSupporter(toSupporter);
        
            _memberList[partyIdx][toIdx].SetCardInfo(fromCard);
            _memberList[partyIdx][toIdx].SetSupporter(fromSupporter);
        }

        ResetPartyMember(partyIdx);
        _changeTarget = null;

        return true;
    }

    /// <summary>
    /// 指定した編成IDXにおけるパーティ編成情報を更新する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    private void ResetPartyMember(int partyIdx)
    {
        // Rewrites only the main and sub card arrays of _forms from list order; the supporter
        // arrays are brought in line by ResetSupporterMember.
        _isPartyMemberChanged = true;
        _isOtherMemberChanged = true;

        _forms[partyIdx].mainForm = GetMainMemberArray(partyIdx);
        _forms[partyIdx].subForm = GetSubMemberArray(partyIdx);
        _needRegistParty = true;
        return;
    }
    
    /// <summary>
    /// 現在編集中のパーティIDXを切り換える
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    public void ResetMainPartyList(int partyIdx)
    {
        // Also writes the player's current form index in DataManager. The name lists built in the
        // constructor are not rebuilt here.
        _mainPartyIdx = partyIdx;
        DataManager.user.player.nowFormIdx = partyIdx;
        
        _isPartyMemberChanged = true;
        _isOtherMemberChanged = true;
        _needRegistParty = true;
    }

    /// <summary>
    /// サポーターキャラの情報を編成情報と一致させる
    /// </summary>
    public bool ResetSupporterMember()
    {
        // For every party, supporter slot i is set to the supporter of the i-th main or sub entry
        // in list order, and to -1 past the last member. Returns true when any slot changed.
        bool ret = false;
        long cardIdx = -1;

        for (int partyIdx = 0; partyIdx < _forms.Length; partyIdx++)
        {
            //メイン編成
            long[] supMains = _forms[partyIdx].supMainForm;
            List<MemberData> mains = GetPartyMember(partyIdx);

            for (int i = 0; i < supMains.Length; i++)
            {
                cardIdx = -1;
                if (mains != null && i < mains.Count)
                {
                    cardIdx = mains[i]._supporterCardIdx;
                }
                // The comparison lets the method report whether the form changed, so the caller
                // can skip sending an unchanged formation.
                if (supMains[i] != cardIdx)
                {
                    supMains[i] = cardIdx;
                    ret = true;
                }
            }
            
            //サブ
            long[] supSubs = _forms[partyIdx].supSubForm;
            List<MemberData> subs = GetSubMember(partyIdx);
            
            for (int i = 0; i < supSubs.Length; i++)
            {
                cardIdx = -1;
                if (subs != null && i < subs.Count)
                {
                    cardIdx = subs[i]._supporterCardIdx;
                }
                if (supSubs[i] != cardIdx)
                {
                    supSubs[i] = cardIdx;
                    ret = true;
                }
            }

        }
        return ret;
    }

    /// <summary>
    /// 該当するカードのメモリ位置を取得する
    /// </summary>
    /// <param name="partyIdx">編成IDX</param>
    /// <param name="cardIdx">カードのPK</param>
    /// <returns>カードリスト上のidx（ヒットしない時は-1）</returns>
    private int GetMemberDataIdx(int partyIdx, long cardIdx)
    {
        DebugUtils.Assert(cardIdx != 0, "無効なCardIndexが指定されました:" + cardIdx);
        // ret advances in step with i, so the result is the card's list position, or -1 when it is
        // absent.
        int ret = 0;
        for (int i = 0; i < _memberList[partyIdx].Count; ++i)
        {
            if (_memberList[partyIdx][i]._cardInfo.idx == cardIdx)
            {
                return ret;
            }
            ret++;
        }
        return -1;
    }

    ///<summary>
    /// 編成が変更されているかを返す
    ///</summary>
    public bool IsFormationChanged()
    {
        return _needRegistParty;
    }

    /// <summary>
    /// 武器変更リストにセットする
    /// </summary>
    /// <param name="cardIdx">変更するカードのCardIndex</param>
    public void AddWeaponChangeList(long cardIdx, int weaponIdx)
    {
        // An existing entry for the same card is removed first, so each card keeps only its latest
        // weapon choice, placed at the end of the list.
        if (_changeWeaponList == null) { _changeWeaponList = new List<changeWeapon>(); }
        
        //もし同じ情報があった場合は削除して以降次々と上詰めし、最後に入れる
        for (int i = 0; i < _changeWeaponList.Count; i++)
        {
            if (_changeWeaponList[i].card_idx == cardIdx)
            {
                _changeWeaponList.RemoveAt(i);
                break;
            }
        }
        changeWeapon data;
        data.card_idx = cardIdx;
        data.cur_weapon_idx = weaponIdx;
        _changeWeaponList.Add(data);
    }

    /// <summary>
    /// 武器変更リストから人数分のStringにして返す
    /// </summary>
    /// <returns>変更リスト</returns>
    public string makeChangeWeaponForm()
    {
        // 変更リストがnullなら空を返す
        if (_changeWeaponList == null || _changeWeaponList.Count < 1) { return string.Empty; }
        
        // Builds a JSON array with one object per change. Example: cards 12 and 15 with weapons 1
        // and 0 give [{"idx":12,"no":1},{"idx":15,"no":0}], the trailing comma after the last
        // object being removed before the closing bracket.
        var ret = new StringBuilder();
        
        ret.Append("[");
        for (int i = 0; i < _changeWeaponList.Count; i++)
        {
            ret.Append("{");
            ret.Append("\"idx\":" + _changeWeaponList[i].card_idx);
            ret.Append(",");
            ret.Append("\"no\":" + _changeWeaponList[i].cur_weapon_idx);
            ret.Append("},");
        }
        // 最後の文字を消して閉じ記号をつける
        ret.Remove(ret.Length - 1, 1);
        ret.Append("]");
        return ret.ToString();
    }

    /// <summary>
    /// サポーターとして選択するデータに規定値を入れる
    /// </summary>
    public static void SetSupportTarget(MemberData data)
    {
        // Static, so the supporter comparers can read it; the constructor resets it to null.
        _supporterBase = data;
    }
    
    /// <summary>
    /// サポーターとして選択するデータを取得
    /// </summary>
    public static MemberData GetSupporterTarget()
    {
        return _supporterBase;
    }

    /// <summary>
    /// サポーターのベースキャラの情報を取得する
    /// </summary>
    /// <param name="jobType">キャラのクラス情報を代入する</param>
    /// <param name="homeId">キャラの出身情報を代入する</param>
    /// <returns>相方キャラの情報</returns>
    public MemberData GetSupporterBaseCardInfo(out int jobType, out int homeId)
    {
        // Both out values stay -1 when no base is set or its character data is missing.
        jobType = -1;
        homeId = -1;

        if (_supporterBase == null) { return null; }
        
        charaParameter cParam = DataManager.chara.get(_supporterBase._cardInfo.ID);
        if (cParam != null)
        {
            jobType = cParam.jobtype;
            homeId = cParam.home;
        }
        return _supporterBase;
    }

    /// <summary>
    /// ロックコマンドをパーティ編成アクションに反映する
    /// </summary>
    public long[] setLocked
    {
        // Null until IsLockMemberChanged has run; afterwards a new array copy on every read.
        get { return (_locked == null) ? null : _locked.ToArray(); }
    }

    public long[] setUnlocked
    {
        get { return (_unlocked == null) ? null : _unlocked.ToArray(); }
    }

    public PartyForm[] setForm
    {
        get { return _forms; }
    }

    /*
     * 編成アクションに送信するパラメータの作成
     */
    public bool IsLockMemberChanged()
    {
        // Compares each owned card's current lock flag with the construction-time snapshot. Newly
        // locked cards go to _locked, newly unlocked ones to _unlocked, and true means either list
        // is non-empty.
        if (_curLockedCard == null) { return false; }
        
        CardInfo[] cards = DataManager.user.player.card;

        _locked = new List<long>();
        _unlocked = new List<long>();

        for (int i = 0; i < cards.Length; ++i)
        {
            if (cards[i].locked)
            {
                // A card locked before and still locked produces nothing, so only state changes
                // are sent.
                if (!_curLockedCard.Contains(cards[i].idx))
                {
                    _locked.Add(cards[i].idx);
                }
            }
            else
            {
                if (_curLockedCard.Contains(cards[i].idx))
                {   //ロック解除
                    _unlocked.Add(cards[i].idx);
                }
            }
        }
        
        return (_locked.Count > 0 || _unlocked.Count > 0) ? true : false;
    }

    /// <summary>
    /// 編成変更フラグを返す
    /// </summary>
    /// <returns>編成変更フラグ</returns>
    public bool IsPartyMemberChanged()
    {
        return _isPartyMemberChanged;
    }
    
    /// <summary>
    /// 編成変更フラグをクリアする
    /// </summary>
    public void ClearChangedFlgParty()
    {
        _isPartyMemberChanged = false;
    }

    /// <summary>
    /// その他選択変更フラグを返す
    /// </summary>
    /// <returns>その他選択変更フラグ</returns>
    public bool IsOtherMemberChanged()
    {
        return _isOtherMemberChanged;
    }

    /// <summary>
    /// その他選択フラグをクリアする
    /// </summary>
    public void ClearChangedFlgOther()
    {
        _isOtherMemberChanged = false;
    }

	// 合成リストを切り替える
	public void ChangeTypeCompose( CardInfo target, ComposeType typeTo )
    {
        // Marks the card in the current party's list. An idx not found there changes no entry.
        DebugUtils.Assert(target != null, "PartyManager.ChangeTypeCompose: target == null");

        int changeTagIdx = GetMemberDataIdx(_mainPartyIdx, target.idx);

        if (changeTagIdx >= 0)
        {
            _memberList[_mainPartyIdx][changeTagIdx]._composeType = typeTo;
        }

        // 合成ベースキャラのIDを保持する
        if (typeTo == ComposeType.Base) {
            // The base card's ID is recorded even when no entry matched; the LimitBreak filter
            // compares other cards against it.
            _compBaseID = target.ID;
            return;
        }
    }
    /// <summary>
    /// 指定した合成タイプのカードを削除して使用できるようにする
    /// </summary>
    /// <param name="type"></param>
    public void RemoveComposedCards(ComposeType type)
    {
        bool needReset = false; //編成を見直すフラグ
        // Iterates backwards so that RemoveAt does not shift entries that have not been visited
        // yet.
        for (int i = (_memberList[_mainPartyIdx].Count - 1); i >= 0; --i)
        {
            if (_memberList[_mainPartyIdx][i]._composeType == type)
            {
                // Removing a main or sub member changes the formation, so the form arrays are
                // rebuilt after the loop. Only the current party's list is pruned.
                if (_memberList[_mainPartyIdx][i]._type == CharacterType.Party ||
                    _memberList[_mainPartyIdx][i]._type == CharacterType.Sub)
                {
                    needReset = true;
                }
                _memberList[_mainPartyIdx].RemoveAt(i);
            }
        }
        if (needReset)
        {
            ResetPartyMember(_mainPartyIdx);
        }
    }


	/// <summary>
	/// 指定システムで指定タイプに対応したカード群をフィルタリングする
	/// </summary>
	/// <param name="org">対象CardInfoリスト</param>
	/// <param name="type">フィルタリングタイプ</param>
	/// <returns>フィルタリング結果</returns>
	private List<MemberData> FilterCards( ref List<MemberData> org, FilterType type )
	{
		// Returns a new list of the entries that match; org itself is left untouched. The shared
		// mode goes back to normal unless the filter is VoiceActor or GraphicDesigner.
		if( type == FilterType.None ) return org;

		// Reset first so that every ordinary filter ends in normal mode; the name filters set
		// their own mode further down.
		_kSortListType = eSortListType.kNormal;

		List<MemberData> ret = new List<MemberData>( org.Count );

		if( type == FilterType.CharaRein ||
			type == FilterType.WeaponRein ||
			type == FilterType.WeaponEvo ||
			type == FilterType.WeaponSmelt )
		{
			//強化、進化対応キャラのみを抽出
			CardType cType;

			// One target card type is chosen per filter: character reinforce, weapon reinforce,
			// weapon evolve or weapon smelt. The loop keeps special cards of that type.
			CardType cTypeFilter = CardType.CharaReinforce;
			if( type == FilterType.WeaponRein ) cTypeFilter = CardType.WeaponReinforce;
			if( type == FilterType.WeaponEvo ) cTypeFilter = CardType.WeaponEvolve;
			if( type == FilterType.WeaponSmelt ) cTypeFilter = CardType.WeaponSmelt;


			MemberData cData = null;
			for( int i = 0; i < org.Count; ++i )
			{
				cData = org[i];
				if( cData._type == CharacterType.SP )
				{
					cType = cData._cardInfo.type;

					if( cType == cTypeFilter ) ret.Add( cData );
				}
			}
		}
		else if( type == FilterType.CharaOnly )
		{
			MemberData data = null;
			//キャラのみを抽出
			for( int i = 0; i < org.Count; ++i )
			{
				data = org[i];
				// Keeps character cards and drops every special card.
				if( data._cardInfo != null && data._cardInfo.type == CardType.Chara )
				{
					ret.Add( data );
				}
			}
		}
		else if( type == FilterType.Weapon_Type0 ||
				type == FilterType.Weapon_Type1 ||
				type == FilterType.Weapon_Type2 ||
				type == FilterType.Weapon_Type3 ||
				type == FilterType.Weapon_Type4 ||
				type == FilterType.Weapon_Type5 ||
				type == FilterType.Weapon_Type6 ||
				type == FilterType.Weapon_Type7 ||
				type == FilterType.Weapon_Type8 )
		{
			//装備武器種別で抽出
			WeaponKind wType = WeaponKind.SWORD;

			// Maps each weapon filter to one weapon kind; SWORD is also the starting value.
			switch( type )
			{
				case FilterType.Weapon_Type0: wType = WeaponKind.SWORD; break;
				case FilterType.Weapon_Type1: wType = WeaponKind.AXE; break;
				case FilterType.Weapon_Type2: wType = WeaponKind.MACE; break;
				case FilterType.Weapon_Type3: wType = WeaponKind.BOW; break;
				case FilterType.Weapon_Type4: wType = WeaponKind.EVIL; break;
				case FilterType.Weapon_Type5: wType = WeaponKind.HOLY; break;
				case FilterType.Weapon_Type6: wType = WeaponKind.FIST; break;
				case FilterType.Weapon_Type7: wType = WeaponKind.GUN; break;
				case FilterType.Weapon_Type8: wType = WeaponKind.RIFLE; break;
			}

			MemberData mData = null;
			for( int i = 0; i < org.Count; ++i )
			{
				mData = org[i];
				if( mData._type == CharacterType.SP )
				{
					CardType card = mData._cardInfo.type;
					// An evolve card matches through the kind of the weapon it evolves into
					// (evol_dst).
					if( card == CardType.WeaponEvolve )
					{
						weaponEvolve dataE = DataManager.weapon.getEvolve( mData._cardInfo.ID );
						if( dataE != null )
						{
							weaponParameter dataW = DataManager.weapon.get( dataE.evol_dst );
							if( dataW != null && dataW.type == wType )
							{
								ret.Add( mData );
							}
						}
					}
					else if( card == CardType.WeaponReinforce )
					{
						weaponReinforce dataR = DataManager.weapon.getReinforce( mData._cardInfo.ID );
						if( dataR != null )
						{
							// A reinforce card of kind ALL matches every weapon filter.
							if( dataR.type == wType || dataR.type == WeaponKind.ALL )
							{
								ret.Add( mData );
							}
						}
					}
				}
				else if( mData._type != CharacterType.SP )
				{
					// Character cards match through the kind of their equipped weapon.
					weaponParameter dataW = DataManager.weapon.get( mData._cardInfo.weaponid );
					if( dataW != null && dataW.type == wType )
					{
						ret.Add( mData );
					}
				}
			}
		}
		else if( type == FilterType.Rarity_1 ||
				type == FilterType.Rarity_2 ||
				type == FilterType.Rarity_3 ||
				type == FilterType.Rarity_4 ||
				type == FilterType.Rarity_5 )
		{
			// Rarity_1 has no case and keeps the starting value 1, which also catches cards whose
			// rarity lookup fell back to 1 in GetRarity.
			int rarity = 1;

			switch( type )
			{
			case FilterType.Rarity_5: rarity = 5; break;
			case FilterType.Rarity_4: rarity = 4; break;
			case FilterType.Rarity_3: rarity = 3; break;
			case FilterType.Rarity_2: rarity = 2; break;
			}

			MemberData member = null;
			for( int i = 0; i < org.Count; ++i )
			{
				member = org[i];

				if( member.GetRarity() == rarity )
				{
					ret.Add( member );
				}
			}
		}
		else if( type == FilterType.LimitBreak )
		{
			//限界突破済み、もしくは合成ベースと同じIDのカードを抽出
			MemberData cardData = null;
			// Keeps limit-break cards, plus character cards with the same ID as the composition
			// base while SeqCompose._baseCharaIdx is 0 or more.
			for( int i = 0; i < org.Count; ++i )
			{
				cardData = org[i];
				if( cardData._cardInfo.type == CardType.CharaLimitBreak )
				{
					ret.Add( cardData );
				}
				else if( cardData._type != CharacterType.SP )
				{
                    if (SeqCompose._baseCharaIdx >= 0 && cardData._cardInfo.ID == _compBaseID )
					{
						ret.Add( cardData );
					}
				}
			}
		}
		else if( type == FilterType.VoiceActor )
		{
			// The name filters keep every entry and only switch the mode; SortCards then narrows
			// the list to one name.
			_kSortListType = eSortListType.kVoiceActor;
			return org;
		}
		else if( type == FilterType.GraphicDesigner )
		{
			_kSortListType = eSortListType.kGraphicDesigner;
			return org;
		}
		else if(type == FilterType.NotSatori)
		{
			// Keeps character cards missing at least one skill of their master record. Master
			// skills from index 1 on that are positive must each appear among the card's positive
			// skill ids, or the card is kept.
			daCharacter data = DataManager.chara;

			// ユーザーが持っているキャラスキルから元キャラクターのスキルにソートをかけるものを見る

			MemberData cardData = null;
		    for( int i = 0; i < org.Count; i++ )
		    {
				cardData = org[i];
				CardInfo cardInfo = cardData._cardInfo;
				
				if( cardInfo.type == CardType.Chara )
				{
					int cardId = cardInfo.ID;
					charaParameter chara_org = data.get( cardId );	//オリジナルのチャラスキルリスト

					bool not_Satori = false;

					int[] skillid = chara_org.skillid;
					int[] skilllv = cardInfo.skillid;

					// With no skill array on the card or on the master record, not_Satori stays
					// false and the card is left out.
					if( skilllv != null && skillid != null && skillid.Length > 0 )
					{
						// オリジナルキャラスキル分回す
						for( int j = 1; j < skillid.Length; j++ )
						{
							//スキルがゼロなら
							if( skillid[j] <= 0 ) continue;
							
							bool comming = false;
							for( int k = 0; k < skilllv.Length; k++ )
							{
								//スキルがゼロなら
								if( skilllv[k] <= 0 ) continue;
								
								if( skilllv[k] == skillid[j] ) { comming = true; break; }
							}
							
							// The first missing skill is enough to keep the card, so the outer
							// loop stops there.
							if( !comming ) { not_Satori = true; break; }
						}
					}

					if( not_Satori ) ret.Add( cardData );
				}
			}
		}
		else
		{
			// Class filters map to kinds Shield 4, Archery 1, Wizard 2 and Healer 3; Warrior and
			// any unlisted filter use 0.
			int cardkind = 0;
			if( type == FilterType.Shield ) { cardkind = 4; }
			if( type == FilterType.Archery ) { cardkind = 1; }
			if( type == FilterType.Wizard ) { cardkind = 2; }
			if( type == FilterType.Healer ) { cardkind = 3; }

			charaParameter paraData = null;
		    charaReinParam reinData = null;

			MemberData member = null;
		    for (int i = 0; i < org.Count; ++i)
		    {
				member = org[i];

				if( member._type == CharacterType.SP )
				{
					if( member._cardInfo.type == CardType.CharaReinforce )
					{
				        reinData = DataManager.chara.getReinforce( member._cardInfo.ID );
						if( reinData != null)
						{
            				// Character reinforce and limit-break special cards with jobtype 5
            				// pass every class filter, along with those of the exact kind.
            				if(reinData.jobtype == 5 || reinData.jobtype == cardkind ) 
					        {
								ret.Add( member );
							}
						}
					}
					else if( member._cardInfo.type == CardType.CharaLimitBreak )
					{
						charaLimitBreakParam limData = DataManager.chara.getLimitBreak( member._cardInfo.ID );
						if( limData != null )
						{
            				if(limData.jobtype == 5 || limData.jobtype == cardkind ) 
					        {
								ret.Add( member );
							}
						}
					}
				}
				else
				{
					//キャラに限定
					paraData = DataManager.chara.get(member._cardInfo.ID);
            		// Character cards pass only with an exact job match.
            		if(paraData != null && paraData.jobtype == cardkind ) 
			        {
						ret.Add( member );
					}
		        }
			}
		}

		return ret;
	}

	/// <summary>
	/// Interprets the sort value as an index into the sorted voice actor list, with out-of-range
	/// values falling back to 0. It then keeps the character cards of that voice actor, sorted by
	/// card name, and replaces org through the ref parameter.
	/// </summary>
	private void sort_voice_actor( ref List<MemberData> org, int index )
	{
		if( index >= _sortVoiceActorList.Length ) index = 0;
		string voiceactor = _sortVoiceActorList[index];

		List<MemberData> ret = new List<MemberData>();

		MemberData data = null;
		for( int i = 0; i < org.Count; ++i )
		{
			data = org[i];
			
			// Special cards have no voice actor and are dropped.
			if( data._cardInfo.type != CardType.Chara ) continue;

            int cardId = data._cardInfo.ID;
			charaParameter cParam = DataManager.chara.@get( cardId );

			string voice_artist = cParam.voice_artist;
			if( voice_artist == voiceactor )
			{
				ret.Add( data );
			}
		}

		ret.Sort( ( MemberData x, MemberData y ) => 
		    {
		        string x_name = x._cardName;
				string y_name = y._cardName;
				
				int result = x_name.CompareTo( y_name );
				return result;
		    }
		);

		// 返すリストを元に戻す
		org = ret;
	}

	/// <summary>
	/// Same procedure as sort_voice_actor, selecting by illustrator from _sortGraphicDesignerList.
	/// </summary>
	private void sort_graphic_designer( ref List<MemberData> org, int index )
	{
		if( index >= _sortGraphicDesignerList.Length ) index = 0;
		string voiceactor = _sortGraphicDesignerList[index];

		List<MemberData> ret = new List<MemberData>();

		MemberData data = null;
		for( int i = 0; i < org.Count; ++i )
		{
			data = org[i];

			if( data._cardInfo.type != CardType.Chara ) continue;

            int cardId = data._cardInfo.ID;
			charaParameter cParam = DataManager.chara.@get( cardId );

			string illustrator = cParam.illustrator;
			if( illustrator == voiceactor )
			{
				ret.Add( data );
			}
		}

		ret.Sort( ( MemberData x, MemberData y ) => 
		    {
		        string x_name = x._cardName;
				string y_name = y._cardName;
				
				int result = x_name.CompareTo( y_name );
				return result;
		    }
		);

		// 返すリストを元に戻す
		org = ret;
	}

    /// <summary>
    /// 指定システムで指定タイプに対応したカード群をフィルタリングする
    /// </summary>
    /// <param name="org">対象CardInfoリスト</param>
    /// <param name="type">フィルタリングタイプ</param>
    /// <returns>フィルタリング結果</returns>
    private List<MemberData> FilterSupporter(ref List<MemberData> org, SupportFilterType type,
                                             int job ,int home, int curPartyIdx)
    {
		// Keeps candidates whose character data exists and that match the filter. Active checks
		// cost and party rules; Job, Home and JobAndHome compare with the base character's job and
		// home.
		if( type == SupportFilterType.None ) return org;

        List<MemberData> ret = new List<MemberData>( org.Count );

        charaParameter chara = null;
        MemberData memberData = null;

        int totalCost = GetTotalPartyCost(curPartyIdx);
        int resCost = 0;

        // The base's current supporter cost is taken back out of the party total, because a new
        // pick would replace that supporter.
        if (_supporterBase != null)
        {
            memberData = GetMemberDataFromIndex(_supporterBase._cardInfo.idx, curPartyIdx);
            if (memberData != null && memberData._supporterCharaId > 0)
            {
                charaParameter mCharaSup = DataManager.chara.get(memberData._supporterCharaId);
                if (mCharaSup != null)
                {
                    resCost = mCharaSup.sup_cost;
                }
            }
        }
        // Example: costMax 100 and party total 85, of which the current supporter adds 10, gives
        // 100 - (85 - 10) = 25, so a new supporter may cost up to 25.
        int remainCost = DataManager.user.player.costMax - (totalCost - resCost);

		for( int i=0; i<org.Count; i++ )
		{
			memberData = org[i];
			
            chara = DataManager.chara.get( memberData._cardInfo.ID );
            if( chara != null )
            {
				if( type == SupportFilterType.Active )
                {
					if( IsActiveSupporter( memberData, curPartyIdx, chara.sup_cost, remainCost ) )
                    {
						ret.Add( memberData );
                    }
                }
				else if( type == SupportFilterType.JobAndHome )
                {
					if( chara.jobtype == job && chara.home == home )
                    {
						ret.Add( memberData );
                    }
                }
				else if( type == SupportFilterType.Job )
                {
					if( chara.jobtype == job )
                    {
						ret.Add( memberData );
                    }
                }
				else if( type == SupportFilterType.Home )
                {
					if( chara.home == home )
                    {
						ret.Add( memberData );
                    }
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// ヘルパー並べ替え
    /// </summary>
    /// <param name="org">並べ替え対象のリスト</param>
    /// <param name="type">指定する並び替えタイプ</param>
    private void SortSupporter(ref List<MemberData> org, SupportSortType type)
    {
        // Each case maps one supporter sort to a comparer; ties inside the comparers fall back to
        // level descending.
        switch (type)
        {
            case SupportSortType.Lv:
                org.Sort(CompareLvDscending);
                break;

            case SupportSortType.Cost_High:
                org.Sort(CompareSupCostDscending);
                break;
                
            case SupportSortType.Cost_Low:
                org.Sort(CompareSupCostAscending);
                break;
                
            case SupportSortType.Rarity:
                org.Sort(CompareRarityDscending);
                break;

            case SupportSortType.Atk:
                org.Sort(CompareSupAtkRate);
                break;
                
            case SupportSortType.Hp:
                org.Sort(CompareSupHpRate);
                break;
                
            default:
                org.Sort(CompareIdxDescending);
                break;
        }
        return;
    }

    /// <summary>
    /// 指定タイプに対応してカード群を並び替える
    /// </summary>
    /// <param name="org">対象のリスト</param>
    /// <param name="type">並び替えタイプ</param>
    /// <param name="partyIdx">編成IDX</param>
    private void SortCards( ref List<MemberData> org, SortType type, int partyIdx )
    {
		// In the name modes the sort value selects a name and the method returns early, leaving
		// the normal sorts below unused.
		switch( sortListType )
		{
		case eSortListType.kVoiceActor:			sort_voice_actor( ref org, (int)type );			return;
		case eSortListType.kGraphicDesigner:	sort_graphic_designer( ref org, (int)type );	return;
		default:
		    break;
		}

        switch (type)
        {
            case SortType.Lv_High:
                org.Sort(CompareLvDscending);
                break;

            case SortType.Lv_Low:
                org.Sort(CompareLvAscending);
                break;

			case SortType.HP_High:
                org.Sort(CompareHpDescending);
                break;

			case SortType.Atk_High:
                org.Sort(CompareAtkDescending);
                break;

            case SortType.Rarity_High:
                org.Sort(CompareRarityDscending);
                break;

            case SortType.Rarity_Low:
                org.Sort(CompareRarityAscending);
                break;

            case SortType.Cost_High:
                org.Sort(CompareCostDscending);
                break;

            case SortType.Cost_Low:
                org.Sort(CompareCostAscending);
                break;

			// Builds the order: change target first, then this party's main and sub members, then
			// members of other parties, then unformed cards. IsExist keeps each card once and only
			// when it is in org.
			case SortType.Default:
                List<MemberData> sortList = new List<MemberData>(org.Count);

				//選択中キャラ情報
                if (_changeTarget != null)
                {
                    var curCard = _changeTarget.GetMemberData();
                    if (curCard._cardInfo != null)
                    {
                        if (IsExist(org, curCard))
                        {
                            sortList.Add(curCard);
                        }
                    }
                }
                
                List<MemberData> partyMemberList = GetPartyMember(partyIdx);
                List<MemberData> subMemberList = GetSubMember(partyIdx);
                // Its internal sort uses SortType.Max, which reaches the default idx-ascending
                // case rather than Default again, so unformed cards follow in oldest-first order.
                List<MemberData> otherMemberList = GetOtherMember(partyIdx, SortType.Max,
                                                                    FilterType.None);
                if (partyMemberList != null)
                {
                    //「パーティ編成の編成キャラ」
                    for (int i = 0; i < partyMemberList.Count; ++i)
                    {
                        if (IsExist(org, partyMemberList[i]) &&
                            !IsExist(sortList, partyMemberList[i]))
                        {
                            sortList.Add(partyMemberList[i]);
                        }
                    }
                }
                if (subMemberList != null)
                {
                    //「サブパーティ編成の編成キャラ」
                    for (int i = 0; i < subMemberList.Count; ++i)
                    {
                        if (IsExist(org, subMemberList[i]) &&
                            !IsExist(sortList, subMemberList[i]))
                        {
                            sortList.Add(subMemberList[i]);
                        }
                    }
                }
                
                //「その他パーティの編成キャラ」
                int sortIdx = -1;
                // Members of other parties are added through their entries in this party's list,
                // found by idx in otherMemberList, so the result holds only objects from
                // partyIdx's list.
                for (int i = 0; i < _maxPartySetNum; ++i)
        {
                    if (i == partyIdx) { continue; }
                    partyMemberList = GetPartyMember(i);
                    if (partyMemberList != null)
                    {
                        for (int j = 0; j < partyMemberList.Count; ++j)
                        {
                            if (IsExist(org, partyMemberList[j]) &&
                               !IsExist(sortList, partyMemberList[j]))
                            {
                                sortIdx = FindMemberDataIdx(otherMemberList,
                                            partyMemberList[j]._cardInfo.idx);
                                if (sortIdx >= 0)
                                {
                                    sortList.Add(otherMemberList[sortIdx]);
                                }
                            }
                        }
                    }
                    subMemberList = GetSubMember(i);
                    if (subMemberList != null)
                    {
                        for (int j = 0; j < subMemberList.Count; ++j)
                        {
                            if (IsExist(org, subMemberList[j]) &&
                                !IsExist(sortList, subMemberList[j]))
                            {
                                sortIdx = FindMemberDataIdx(otherMemberList,
                                            subMemberList[j]._cardInfo.idx);
                                if (sortIdx >= 0)
                                {
                                    sortList.Add(otherMemberList[sortIdx]);
                                }
                            }
                        }
                    }
                }
                //「どのパーティにも編成されていないカード」
                if (otherMemberList != null)
                {
                    for (int i = 0; i < otherMemberList.Count; ++i)
                    {
                        if (IsExist(org, otherMemberList[i]) &&
                            !IsExist(sortList, otherMemberList[i]))
                        {
                            sortList.Add(otherMemberList[i]);
                        }
                    }
                }

                // The groups together cover this party's whole list, so an org taken from that
                // list keeps every entry; an empty result leaves org unchanged.
                if (sortList.Count > 0) { org = sortList; }
                break;

            case SortType.GetOrder:
                // 逆取得順
                org.Sort(CompareIdxDescending);
                break;

            case SortType.Name:
                // Ascending by cached card name using the culture-aware string comparison.
                org.Sort(CompareNameDescending);
                break;

            case SortType.CardNum_High:
                // IDごとに仕分けし、カード所持数の多い順＞名前順で並び替え、
                // 各キャラクターは経験値の降順で並び替え
                Dictionary<int, List<MemberData>> dic =
                                            new Dictionary<int, List<MemberData>>();
                // Groups entries by card ID. Example: three copies of X and one of Y put the X
                // group first; groups of equal size are ordered by the name of their first entry.
                MemberData memberData = null;
                for (int i = 0; i < org.Count; ++i)
                {
                    memberData = org[i];
                    int cardId = memberData._cardInfo.ID;
                    bool b = dic.ContainsKey(cardId);
                    if (!b)
                    {
                        dic.Add(cardId, new List<MemberData>());
                    }
                    List<MemberData> list = dic[cardId];
                    if (list == null)
                    {
                        list = new List<MemberData>();
                        dic.Add(cardId, list);
                    }
                    list.Add(memberData);
                }

                List<KeyValuePair<int, List<MemberData>>> disOrdered 
                        = new List<KeyValuePair<int, List<MemberData>>>(dic);
				disOrdered.Sort(
				delegate(KeyValuePair<int, List<MemberData>> x, 
				         KeyValuePair<int, List<MemberData>> y)
				    {
				        List<MemberData> _x = x.Value;
				        List<MemberData> _y = y.Value;

				        int _x_count = _x.Count;
				        int _y_count = _y.Count;
				        if (_x_count != _y_count) 
                        { 
                            return type == SortType.CardNum_High ?
                                    -1 * _x_count.CompareTo(_y_count) :
                                    _x_count.CompareTo(_y_count);
                        }

						int ret = 0;
				        if( _x_count > 0 && _y_count > 0 )
				        {
					        string x_name = _x[0]._cardName;
					        string y_name = _y[0]._cardName;
							
					        ret = x_name.CompareTo(y_name);
						}
						else
						{
							ret = x.Key.CompareTo( y.Key );
                        }
				        return ret;
				    }
				);

				List<MemberData> cards = new List<MemberData>();
				foreach (KeyValuePair<int, List<MemberData>> pair in disOrdered)
				{
					List<MemberData> listData = pair.Value;
					//経験値降順に詰め直し
					listData.Sort(
						delegate(MemberData x, MemberData y)
						{
							// Inside each group the highest experience comes first.
							return -1 * x._cardInfo.exp.CompareTo(y._cardInfo.exp);
						}
					);
					for (int i = 0; i < listData.Count; ++i)
					{
						cards.Add(listData[i]);
					}
				}
                
                if (cards.Count > 0) { org = cards; }
                break;

			case SortType.SellValue_High:  
                // The comparer negates the price comparison, so the highest sell price comes first
                // and equal prices are ordered by name.
                org.Sort(CompareSellValueAscending);
                break;   
            
            case SortType.SellValue_Low:
                // Lowest sell price first, equal prices ordered by name.
                org.Sort(CompareSellValueDescending);
                break;

			default:
				// 取得順
				org.Sort(CompareIdxAscending);
                break;
        }
    }

    /// <summary>
    /// パーティが指定したカードがパーティに入っているか？
    /// </summary>
    /// <param name="list">探す対象のリスト</param>
    /// <param name="tgt">探すデータ</param>
    private bool IsExist(List<MemberData> list, MemberData tgt)
    {
        // Compares by card idx, not by reference, so entries for the same card from different
        // party lists count as equal.
        if (list == null) { return false; }
        
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i]._cardInfo.idx == tgt._cardInfo.idx)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 指定したカードのリスト上の位置を取得する
    /// </summary>
    /// <param name="list">探す対象のリスト</param>
    /// <param name="cardIdx">探すカードのIdx</param>
    private int FindMemberDataIdx(List<MemberData> list, long cardIdx)
    {
        if (list == null) { return -1; }

        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i]._cardInfo.idx == cardIdx)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// サポーターとして使用可能かどうかをチェックする
    /// </summary>
    /// <param name="data"></param>
    /// <param name="partyIdx"></param>
    /// <param name="cost"></param>
    /// <param name="availableCost"></param>
    /// <returns></returns>
    public bool IsActiveSupporter(MemberData data, int partyIdx, int cost, int availableCost)
    {
        // Needs level 40 or higher and no same or related character among the main and sub
        // members. A card already supporting in this party passes without the cost and duplicate
        // checks; any other needs no related supporter and a supporter cost within availableCost.
        CardInfo card = data._cardInfo;
        if (card == null) { return false; }

        if (card.lv < _supporterReqLv) { return false; }

        if (IsExistInParty(partyIdx, card.ID)) { return false; }

        bool existInSupporter = IsExistInSupporter(partyIdx, card.idx);
        if (!existInSupporter)
        {
            if (IsExistSameCharaInSupporter(partyIdx, card.ID)) { return false; }
            if (cost > availableCost) { return false; }
        }

        return true;
    }

    /// <summary>
    /// Higher level first; equal levels order by character ID ascending. The plain int subtraction
    /// assumes values far from the int limits.
    /// </summary>
    private static int CompareLvDscending(MemberData a, MemberData b)
    {
        if (a._cardInfo.lv == b._cardInfo.lv)
        {
            return (a._cardInfo.ID - b._cardInfo.ID);
        }
        return -1 * (a._cardInfo.lv - b._cardInfo.lv);
    }

    private static int CompareLvAscending(MemberData a, MemberData b)
    {
        if (a._cardInfo.lv == b._cardInfo.lv)
        {
            return (a._cardInfo.ID - b._cardInfo.ID);
        }
        return (a._cardInfo.lv - b._cardInfo.lv);
    }

    /// <summary>
    /// Higher HP first, with ties falling back to level descending.
    /// </summary>
    private static int CompareHpDescending(MemberData a, MemberData b)
    {
        if (a._cardInfo.HP == b._cardInfo.HP)
        {
            return CompareLvDscending(a, b);
        }
        return -1 * (a._cardInfo.HP - b._cardInfo.HP);
    }

    private static int CompareHpAscending(MemberData a, MemberData b)
    {
        if (a._cardInfo.HP == b._cardInfo.HP)
        {
            return CompareLvAscending(a, b);
        }
        return (a._cardInfo.HP - b._cardInfo.HP);
    }

    /// <summary>
    /// Ranks by HP bonus rate for the current supporter base and requires _supporterBase to be set.
    /// Candidates from the base's home get the same-home multiplier applied by GetSupParaUpRate.
    /// </summary>
    private static int CompareSupHpRate(MemberData a, MemberData b)
    {
        //サポーター元のIDから出身も比較しておく
        int supSrcHomeId = -1;
        charaParameter supSrcCharaParam = DataManager.chara.get(_supporterBase._cardInfo.ID);
        if (supSrcCharaParam != null)
        {
            supSrcHomeId = supSrcCharaParam.home;
        }

        //比較対象
        float xAtkUp = 0;
        float xHpUp = 0;
        bool xIsSameHome = false;
        charaParameter xCharaParam = DataManager.chara.get(a._cardInfo.ID);
        if (xCharaParam != null && xCharaParam.home == supSrcHomeId)
        {
            xIsSameHome = true;
        }
        GetSupParaUpRate(a._cardInfo, xIsSameHome, out xAtkUp, out xHpUp);

        float yAtkUp = 0;
        float yHpUp = 0;
        bool yIsSameHome = false;
        charaParameter yCharaParam = DataManager.chara.get(b._cardInfo.ID);
        if (yCharaParam != null && yCharaParam.home == supSrcHomeId)
        {
            yIsSameHome = true;
        }
        GetSupParaUpRate(b._cardInfo, yIsSameHome, out yAtkUp, out yHpUp);

        // Rates are truncated to whole numbers, so 12.9 and 12.1 tie and fall back to level order.
        int xHpUpInt = (int)xHpUp;
        int yHpUpInt = (int)yHpUp;

        if (xHpUpInt == yHpUpInt)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return 0 - (xHpUpInt - yHpUpInt);       //降順
    }

    private static int CompareAtkDescending(MemberData a, MemberData b)
    {
        if (a._cardInfo.ATK == b._cardInfo.ATK)
        {
            return CompareLvDscending(a, b);
        }
        return -1 * (a._cardInfo.ATK - b._cardInfo.ATK);
    }

    private static int CompareAtkAscending(MemberData a, MemberData b)
    {
        if (a._cardInfo.ATK == b._cardInfo.ATK)
        {
            return CompareLvAscending(a, b);
        }
        return (a._cardInfo.ATK - b._cardInfo.ATK);
    }

    /// <summary>
    /// Higher supporter cost first; a card without character data counts as cost 0.
    /// </summary>
    private static int CompareSupCostDscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        charaParameter popoParam = DataManager.chara.get(a._cardInfo.ID);
        if (popoParam != null)
        {
            popo = popoParam.sup_cost;
        }
        charaParameter pipiParam = DataManager.chara.get(b._cardInfo.ID);
        if (pipiParam != null)
        {
            pipi = pipiParam.sup_cost;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return -1 * (popo - pipi);
    }
    
    /// <summary>
    /// Lower supporter cost first, ties by level descending.
    /// </summary>
    private static int CompareSupCostAscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        charaParameter popoParam = DataManager.chara.get(a._cardInfo.ID);
        if (popoParam != null)
        {
            popo = popoParam.sup_cost;
        }
        charaParameter pipiParam = DataManager.chara.get(b._cardInfo.ID);
        if (pipiParam != null)
        {
            pipi = pipiParam.sup_cost;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return popo - pipi;
    }

    /// <summary>
    /// Same as CompareSupHpRate but ranked on the attack bonus rate, truncated to whole numbers
    /// before comparing.
    /// </summary>
    private static int CompareSupAtkRate(MemberData a, MemberData b)
    {
        //サポーター元のIDから出身も比較しておく
        int supSrcHomeId = -1;
        charaParameter supSrcCharaParam = DataManager.chara.get(_supporterBase._cardInfo.ID);
        if (supSrcCharaParam != null)
        {
            supSrcHomeId = supSrcCharaParam.home;
        }
        
        //比較対象
        float xAtkUp = 0;
        float xHpUp = 0;
        bool xIsSameHome = false;
        charaParameter xCharaParam = DataManager.chara.get(a._cardInfo.ID);
        if (xCharaParam != null && xCharaParam.home == supSrcHomeId)
            {
            xIsSameHome = true;
            }
        GetSupParaUpRate(a._cardInfo, xIsSameHome, out xAtkUp, out xHpUp);

        float yAtkUp = 0;
        float yHpUp = 0;
        bool yIsSameHome = false;
        charaParameter yCharaParam = DataManager.chara.get(b._cardInfo.ID);
        if (yCharaParam != null && yCharaParam.home == supSrcHomeId)
        {
            yIsSameHome = true;
        }
        GetSupParaUpRate(b._cardInfo, yIsSameHome, out yAtkUp, out yHpUp);

        int xAtkUpInt = (int)xAtkUp;
        int yAtkUpInt = (int)yAtkUp;

        if (xAtkUpInt == yAtkUpInt)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return 0 - (xAtkUpInt - yAtkUpInt);       //降順
    }

    /// <summary>
    /// Looks up each card's rarity by card type; an unmatched type counts as 0. Higher rarity
    /// first, ties by level descending.
    /// </summary>
    private static int CompareRarityDscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        int popoId = a._cardInfo.ID;
        int pipiId = b._cardInfo.ID;
        if (a._cardInfo.type == CardType.Chara){
            charaParameter paraData;
            paraData = DataManager.chara.get(popoId);
            popo = paraData.rarity;
        }
        else if (a._cardInfo.type == CardType.CharaReinforce){
            charaReinParam reinData;
            reinData = DataManager.chara.getReinforce(popoId);
            popo = reinData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponEvolve) {
            weaponEvolve evoData;
            evoData = DataManager.weapon.getEvolve(popoId);
            popo = evoData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponReinforce) {
            weaponReinforce refData;
            refData = DataManager.weapon.getReinforce(popoId);
            popo = refData.rarity;
        }
        else if (a._cardInfo.type == CardType.CharaLimitBreak) {
            charaLimitBreakParam lbData;
            lbData = DataManager.chara.getLimitBreak(popoId);
            popo = lbData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponSmelt) {
            weaponSmelt lbData;
            lbData = DataManager.weapon.getSmelt(popoId);
            popo = lbData.rarity;
        }
        
        if (b._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(pipiId);
            pipi = paraData.rarity;
        }
        else if (b._cardInfo.type == CardType.CharaReinforce) {
            charaReinParam reinData;
            reinData = DataManager.chara.getReinforce(pipiId);
            pipi = reinData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponEvolve) {
            weaponEvolve evoData;
            evoData = DataManager.weapon.getEvolve(pipiId);
            pipi = evoData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponReinforce) {
            weaponReinforce refData;
            refData = DataManager.weapon.getReinforce(pipiId);
            pipi = refData.rarity;
        }
        else if (b._cardInfo.type == CardType.CharaLimitBreak) {
            charaLimitBreakParam lbData;
            lbData = DataManager.chara.getLimitBreak(pipiId);
            pipi = lbData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponSmelt) {
            weaponSmelt lbData;
            lbData = DataManager.weapon.getSmelt(pipiId);
            pipi = lbData.rarity;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return -1 * (popo - pipi);
    }
    
    /// <summary>
    /// Mirror of CompareRarityDscending: lower rarity first, ties by level ascending.
    /// </summary>
    private static int CompareRarityAscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        int popoId = a._cardInfo.ID;
        int pipiId = b._cardInfo.ID;
        if (a._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(popoId);
            popo = paraData.rarity;
        }
        else if (a._cardInfo.type == CardType.CharaReinforce) {
            charaReinParam reinData;
            reinData = DataManager.chara.getReinforce(popoId);
            popo = reinData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponEvolve) {
            weaponEvolve evoData;
            evoData = DataManager.weapon.getEvolve(popoId);
            popo = evoData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponReinforce) {
            weaponReinforce refData;
            refData = DataManager.weapon.getReinforce(popoId);
            popo = refData.rarity;
        }
        else if (a._cardInfo.type == CardType.CharaLimitBreak) {
            charaLimitBreakParam lbData;
            lbData = DataManager.chara.getLimitBreak(popoId);
            popo = lbData.rarity;
        }
        else if (a._cardInfo.type == CardType.WeaponSmelt) {
            weaponSmelt lbData;
            lbData = DataManager.weapon.getSmelt(popoId);
            popo = lbData.rarity;
        }
        if (b._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(pipiId);
            pipi = paraData.rarity;
        }
        else if (b._cardInfo.type == CardType.CharaReinforce) {
            charaReinParam reinData;
            reinData = DataManager.chara.getReinforce(pipiId);
            pipi = reinData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponEvolve) {
            weaponEvolve evoData;
            evoData = DataManager.weapon.getEvolve(pipiId);
            pipi = evoData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponReinforce) {
            weaponReinforce refData;
            refData = DataManager.weapon.getReinforce(pipiId);
            pipi = refData.rarity;
        }
        else if (b._cardInfo.type == CardType.CharaLimitBreak) {
            charaLimitBreakParam lbData;
            lbData = DataManager.chara.getLimitBreak(pipiId);
            pipi = lbData.rarity;
        }
        else if (b._cardInfo.type == CardType.WeaponSmelt) {
            weaponSmelt lbData;
            lbData = DataManager.weapon.getSmelt(pipiId);
            pipi = lbData.rarity;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvAscending(a, b);
        }
        return (popo - pipi);
    }

    /// <summary>
    /// Only character cards have a cost here, so every special card counts as 0 and sorts after
    /// them, ordered by level.
    /// </summary>
    private static int CompareCostDscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        if (a._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(a._cardInfo.ID);
            popo = paraData.cost;
        }
        if (b._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(b._cardInfo.ID);
            pipi = paraData.cost;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvDscending(a, b);
        }
        return -1 * (popo - pipi);
    }

    /// <summary>
    /// Lowest cost first, so special cards at cost 0 come before the characters; ties by level
    /// ascending.
    /// </summary>
    private static int CompareCostAscending(MemberData a, MemberData b)
    {
        int popo = 0;
        int pipi = 0;
        if (a._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(a._cardInfo.ID);
            popo = paraData.cost;
        }
        if (b._cardInfo.type == CardType.Chara) {
            charaParameter paraData;
            paraData = DataManager.chara.get(b._cardInfo.ID);
            pipi = paraData.cost;
        }
        if (popo == pipi)       //能力の比較をしてget順にソートする
        {
            return CompareLvAscending(a, b);
        }
        return (popo - pipi);
    }

    /// <summary>
    /// Uses long.CompareTo rather than subtraction, which cannot overflow on large idx values.
    /// </summary>
    private static int CompareIdxDescending(MemberData a, MemberData b)
    {
        int ret = b._cardInfo.idx.CompareTo(a._cardInfo.idx);
        return ret;
    }

    private static int CompareIdxAscending(MemberData a, MemberData b)
    {
        return a._cardInfo.idx.CompareTo(b._cardInfo.idx);
    }

    /// <summary>
    /// Despite the name this orders ascending, A before B, by the cached card name.
    /// </summary>
    private static int CompareNameDescending(MemberData a, MemberData b)
    {
        string x_name = a._cardName;
        string y_name = b._cardName;
        
        int ret = x_name.CompareTo(y_name);
        return ret;
    }

    /// <summary>
    /// Negated comparison, so higher prices sort first; SortType.SellValue_High uses it.
    /// </summary>
    private static int CompareSellValueAscending(MemberData a, MemberData b)
    {
        int ret = -1 * a._cardInfo.sellPrice.CompareTo(b._cardInfo.sellPrice);

		if( ret == 0 ) ret = CompareNameDescending( a, b );
		
		return ret;
	}
	
    private static int CompareSellValueDescending(MemberData a, MemberData b)
    {
        int ret = a._cardInfo.sellPrice.CompareTo(b._cardInfo.sellPrice);

		if( ret == 0 ) ret = CompareNameDescending( a, b );
		
		return ret;
	}
	

    /// <summary>
    /// 指定したカードの名前を取得する
    /// </summary>
    /// <param name="card_info">カード情報</param>
    /// <returns>名前</returns>
    private static string getNameFromMemberData( CardInfo card_info )
    {
        // Unknown card types and a null card give the empty string, so the name sorts never
        // compare against null.
        string ret = string.Empty;

        if (card_info == null) { return ret; }

        if (card_info.type == CardType.Chara) 
		{
			// Both hero IDs show the player's chosen hero name instead of the master record name.
			if (card_info.ID == charaParameter.HERO_CID 
			    || card_info.ID == charaParameter.HERO_CID_2) 
			{
				ret = DataManager.user.player.heroName ?? string.Empty;
			}
			else
			{
				charaParameter chara = DataManager.chara.get(card_info.ID);
        		ret = chara.name ?? string.Empty;
			}
		}
        else if (card_info.type == CardType.CharaReinforce) 
		{
			charaReinParam cRein = DataManager.chara.getReinforce(card_info.ID);
			if(cRein != null){
				ret = cRein.name ?? string.Empty;
			}
		}
        else if (card_info.type == CardType.WeaponEvolve) 
		{
			weaponEvolve wEvol = DataManager.weapon.getEvolve(card_info.ID);
            if(wEvol != null){
				ret = wEvol.name ?? string.Empty;
			}
		}
        else if (card_info.type == CardType.WeaponReinforce) 
		{
			weaponReinforce wRein = DataManager.weapon.getReinforce(card_info.ID);
			if(wRein != null){
				ret = wRein.name ?? string.Empty;
			}
		}
        else if (card_info.type == CardType.CharaLimitBreak) 
		{
			charaLimitBreakParam lb = DataManager.chara.getLimitBreak(card_info.ID);
			if(lb != null){
				ret = lb.name ?? string.Empty;
			}
		}
        else if (card_info.type == CardType.WeaponSmelt)
        {
            weaponSmelt smelt = DataManager.weapon.getSmelt(card_info.ID);
            if (smelt != null)
            {
                ret = smelt.name ?? string.Empty;
            }
        }
        return ret;
    }

    /// <summary>
    /// 指定したのキャラクターのサポーターボーナス計算
    /// </summary>
    /// <param name="card_info">キャラカード情報</param>
    /// <param name="isSameHome">サポーター元と同じ出身ならtrue</param>
    /// <param name="atkUp">攻撃力UP比率を返す</param>
    /// <param name="hpUp">ヒットポイントUP比率を返す</param>
    public static void GetSupParaUpRate(CardInfo card_info, bool isSameHome, out float atkUp, out float hpUp)
    {
        // Both rates are 0 below level 40 or when master data is missing. From level 40 the rate
        // rises linearly from param0 to param1 (attack) and from param2 to param3 (HP) over the
        // range 40 to maxLv.
        atkUp = 0;
        hpUp = 0;

        if (card_info == null) { return; }
        if (card_info.lv < 40) { return; }
        charaParameter charaParam = DataManager.chara.@get(card_info.ID);
        if (charaParam != null)
        {
            supAbilityParameter paraParam = DataManager.superterAbility.@get(charaParam.sup2);
            if (paraParam != null)
            {
                //40～MAXまでの補正ポイントを規定し、レベルごとの上昇分を算出する
                int maxLv = charaParam.maxlv + (charaParam.limit_break * 5);
                // A max level of 40 or less, or a card at exactly level 40, takes the base values,
                // which also avoids dividing by maxLv - 40 = 0.
                if (maxLv <= 40 || card_info.lv == 40) //first選択時
                {
                    atkUp = paraParam.param0;
                    hpUp = paraParam.param2;
                }
                else
                {
                    // Example: maxlv 70 with limit_break 2 gives maxLv 80; with param0 10, param1
                    // 50 and level 60, atkUp = 10 + (40 / 40) * 20 = 30.
                    atkUp = paraParam.param0 + ((paraParam.param1 - paraParam.param0) / (maxLv - 40)) * (card_info.lv - 40);
                    hpUp = paraParam.param2 + ((paraParam.param3 - paraParam.param2) / (maxLv - 40)) * (card_info.lv - 40);
                }
                // A candidate from the base's home has both rates multiplied by param4.
                if( isSameHome )
                {
                    //同出身
                    atkUp = atkUp * paraParam.param4;
                    hpUp = hpUp * paraParam.param4;
                }
            }
        }
        return;
    }

    /// <summary>
    /// Truncates toward zero at the given decimals. Example: 1.2345 with 2 digits gives
    /// floor(123.45) / 100 = 1.23, and -1.2345 gives ceiling(-123.45) / 100 = -1.23.
    /// </summary>
    public static double ToRoundDown(double val, int digits)
    {
        var rate = System.Math.Pow(10, digits);
        return (val>0) ? System.Math.Floor(val * rate) / rate :
                             System.Math.Ceiling(val * rate) / rate;
    }
}
