/*
 * Shows one reward coming out of a treasure box: which icon, which name, which count labels, and a
 * delayed opening animation. The static `GetIconName` overloads map a reward's kind, id and rarity
 * to a sprite name and a display name. `Initialize` uses them to configure the widgets and pick an
 * animation clip. The class is driven in order: `Initialize`, then `StartAnimation` arms a delay
 * that `Update` counts down before showing the box and playing the clip with a sound.
 * `SkipAnimation`, a tap in a set time window, and `IsAnimationEnd` let the caller shorten
 * playback or poll for its end. Tap handling is subscribed only while the component is enabled.
 */
using UnityEngine;

public class ItemTreasureBox : MonoBehaviour
{
    public static readonly string _fairyStone = "main_gui_icon_stone_01";
    public static readonly string _achievePt = "main_gui_icon_achievement_01";
    /// <summary>
    /// Indexed by item id for `TreasureKind.item`. Index 0 is an empty placeholder, and
    /// `GetIconName` accepts only ids 1 through 16 (the array holds 17 entries), so ids outside
    /// that range get no icon.
    /// </summary>
    public static readonly string[] _itemIconName = {"",
                                                     "main_gui_icon_stamina_01",
                                                     "main_gui_icon_guts_01",
                                                     "main_gui_icon_revival_01",
                                                     "main_gui_icon_stamina_02",
                                                     "main_gui_icon_guts_02",
                                                     "main_gui_icon_revival_02",
                                                     "main_gui_icon_ticket_01",
                                                     "main_gui_icon_ticket_02",
                                                     "main_gui_icon_ticket_03",
                                                     "main_gui_icon_coin_01",
                                                     "main_gui_icon_coin_02",
                                                     "main_gui_icon_coin_03",
                                                     "main_gui_icon_ring_01",
                                                     "main_gui_icon_Bless_00",
                                                     "main_gui_icon_coin_04",
                                                     "main_gui_icon_cutstamina_01"
    };

    /// <summary>
    /// Fixed display names for the two reward kinds that have no localization lookup in
    /// `GetIconName`.
    /// </summary>
    public static readonly string _fairyStoneName = "精灵石";
    public static readonly string _achievePtName = "战功获得";
    public static readonly string[] _jobTypeName = { "战",
                                                     "弓",
                                                     "魔",
                                                     "僧",
                                                     "骑",
                                                     "ALL"
    };


    /// <summary>
    /// Scene references assigned in the inspector. `_nullItem` is the root that stays hidden until
    /// the animation starts, and `_fadeBG` is the optional darkened background.
    /// </summary>
    public GameObject _nullItem;
    public UISprite   _itemSprite;
    public UISprite   _coinType;
    public UILabel    _getNum;
    public UILabel    _itemNum;
    public GameObject _getPt;
    public GameObject _getNumTxt;
    public GameObject _nullFever;
    public GameObject _greatFever;
    public Animation  _animation;
    public GameObject _fadeBG;

    /// <summary>
    /// Per-reveal state. `_getItem` is the reward last passed to `Initialize`, `_setBG` remembers
    /// the background choice so it can be reapplied when playback starts, `_playAnim` means a start
    /// is pending, `_stopOnTap` allows one tap skip, `_animName` is the clip chosen by
    /// `Initialize`, and `_counter` is the remaining delay in seconds.
    /// </summary>
    private ItemDetail _getItem    = null;
    private bool       _setBG      = false;
    private bool       _playAnim   = false;
    private bool       _stopOnTap  = false;
    private string     _animName   = string.Empty;
    private float      _counter    = 0.0f;

    void Awake()
    {
        // Hides the box until playback starts, so an initialized but not started box is invisible.
        _nullItem.SetActive( false );
        _getItem   = null;
        _setBG     = false;
        _playAnim  = false;
        _stopOnTap = false;
        _animName  = string.Empty;
        _counter   = 0.0f;
    }

    void Update()
    {
        // Runs the pending start once the delay is used up. For example, `StartAnimation(0.5f)` at
        // 60 frames per second subtracts about 0.0167 each frame. After roughly 30 frames
        // `_counter` reaches zero or below, and the next frame shows the box, plays the clip and
        // sound, and clears `_playAnim` so this runs only once per start.
        if ( _playAnim && (_counter <= 0.0f) ) {
            _nullItem.SetActive( true );
            _fadeBG.SetActive( _setBG );
            _animation.Play( _animName );
            _playAnim = false;

            SoundManager.GetSePlayer().PlaySE( "SE_TAKARA_OPEN" );  // 宝箱オープンSE
        } else {
            // The counter keeps falling even when nothing is pending. This is harmless because
            // `StartAnimation` always reloads it before setting `_playAnim`.
            _counter -= Time.deltaTime;
        }
    }

    void OnEnable()
    {
        // `FingerGestures.OnFingerTap` is a static event, so the handler is removed in `OnDisable`
        // to stop disabled or destroyed boxes from reacting to taps.
        FingerGestures.OnFingerTap += TreasureBox_OnFingerTap;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= TreasureBox_OnFingerTap;
    }

    /// <summary>
    /// Convenience overload. It wraps the raw kind, id and value in a fresh `ItemDetail` with
    /// default presentation fields (Normal box, not closed, no fever) and defers to the
    /// `ItemDetail` overload. Only `type` and `id` affect the result there.
    /// </summary>
    public static void GetIconName( TreasureKind type, int id, int val, out string iconName, out string itemName )
    {
        iconName = string.Empty;
        itemName = string.Empty;

        ItemDetail item = new ItemDetail();
        item.treasure = TreasureType.Normal;
        item.type     = type;
        item.id       = id;
        item.val      = val;
        item.isClosed = false;
        item.fever    = 0.0f;
        GetIconName( item, out iconName, out itemName );
    }

    /// <summary>
    /// Both outputs start empty. Any case that assigns nothing leaves an empty icon name, which
    /// `Initialize` treats as "hide the sprite".
    /// </summary>
    public static void GetIconName( ItemDetail item, out string iconName, out string itemName )
    {
        iconName = string.Empty;
        itemName = string.Empty;

        switch ( item.type ) {
        // The five arcana cases all use the same pattern. The name defaults to a generic localized
        // label, then the master data for the id is looked up. Only when it exists and its rarity
        // index plus one falls in 1–3 do the icon and the item's own name replace the default. For
        // example, a rarity index of 2 gives "main_gui_icon_arcana_03" and the card's name. An
        // index of 3 gives 4, which fails the check, so the icon stays empty and the generic label
        // stays.
        case TreasureKind.card:
            {
                itemName = Localization.instance.Get("ID_UI_ARCANA");
                charaParameter prm = DataManager.chara.get( item.id );
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;
        case TreasureKind.chara_rf:
            {
                itemName = Localization.instance.Get("ID_UI_CHAR_GROWTH_ARCANA");
                charaReinParam prm = DataManager.chara.getReinforce( item.id );
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;
        case TreasureKind.weapon_rf:
            {
                itemName = Localization.instance.Get("ID_UI_WEAPON_ENHAN_ARCANA");
                weaponReinforce prm = DataManager.weapon.getReinforce( item.id );
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;
        case TreasureKind.weapon_ev:
            {
                itemName = Localization.instance.Get("ID_UI_WEAPON_EVOLUTION_ARCANA");
                weaponEvolve prm = DataManager.weapon.getEvolve( item.id );
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;
        case TreasureKind.weapon_sk:
            {
                itemName = Localization.instance.Get("ID_UI_WEAPON_SMELT_ARCANA");
                weaponSmelt prm = DataManager.weapon.getSmelt( item.id );
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;

        case TreasureKind.chara_lb:
            {
                itemName = Localization.instance.Get("ID_UI_REBIRTH_ARCANA");
                charaLimitBreakParam prm = DataManager.chara.getLimitBreak(item.id);
                if ( prm != null ) {
                    int rarity = prm.GetRarityIndex() + 1;
                    if ( (rarity > 0) && (rarity < 4) ) {
                        iconName = "main_gui_icon_arcana_0" + rarity;
                        itemName = prm.name;
                    }
                }
            }
            break;
        // Ids 1–16 map through the icon table and take their name from the item master data. Any
        // other id leaves both outputs empty.
        case TreasureKind.item:
            if ( (item.id > 0) && (item.id < _itemIconName.Length) )
            {
                iconName = _itemIconName[item.id];
                itemName = DataManager.item.GetName(item.id);
            }
            break;

        case TreasureKind.event_point:
            iconName = _achievePt;
            itemName = _achievePtName;
            break;

        case TreasureKind.stone:
            iconName = _fairyStone;
            itemName = _fairyStoneName;
            break;
        // Gold has no entry of its own and reuses the icon stored at the `COIN_01` position of the
        // item table.
        case TreasureKind.gold:
            iconName = _itemIconName[(int)ItemCode.COIN_01];
            itemName = Localization.instance.Get("ID_UI_GOLD");
            break;
        // Unhandled kinds log an error with the numeric type and return the literal sprite name
        // "UNKNOWN" with a localized fallback name, so the caller still gets non-empty strings.
        default:
            DebugUtils.LogError( "미지의아이템が排出されたみたいです type:" + (int)item.type );
            iconName = "UNKNOWN";
            itemName = Localization.instance.Get("ID_UI_UNKNOWN_ITEMS");
            break;
        }
    }

    public void Initialize( ItemDetail item )
    {
        Initialize( item, false );
    }

    /// <summary>
    /// Call before `StartAnimation`. It fills the widgets for `item`, decides whether the
    /// background is shown, picks the clip, and cancels any pending or running playback. Calling it
    /// again reconfigures the same box for a new reward.
    /// </summary>
    public void Initialize( ItemDetail item, bool setBG )
    {
        _getItem = item;

        string icon;
        string name;
        GetIconName( item, out icon, out name );

        // icon
        if ( icon.Length == 0 ) {
            _itemSprite.enabled = false;
        } else {
            _itemSprite.enabled = true;
            _itemSprite.spriteName = icon;
            _itemSprite.MakePixelPerfect();
        }

        // テキスト
        if ( item.type == TreasureKind.item &&
            (item.id == (int)( ItemCode.COIN_01 ) ||
              item.id == (int)( ItemCode.COIN_02 ) ||
              item.id == (int)( ItemCode.COIN_03 ) ||
              item.id == (int)( ItemCode.COIN_04 ) ) ) {
            // 古代コイン
            switch ( (ItemCode)item.id ) {
                // Reached only for the four coin item ids. Each case enables the coin-type caption
                // sprite with its own texture and resizes it with `MakePixelPerfect`.
                case ItemCode.COIN_01:
                    _coinType.gameObject.SetActive(true);
                    _coinType.spriteName = "com_gui_Tbox_Text01";
                    _coinType.MakePixelPerfect();
                    break;
                case ItemCode.COIN_02:
                    _coinType.gameObject.SetActive(true);
                    _coinType.spriteName = "com_gui_Tbox_Text02";
                    _coinType.MakePixelPerfect();
                    break;
                case ItemCode.COIN_03:
                    _coinType.gameObject.SetActive(true);
                    _coinType.spriteName = "com_gui_Tbox_Text03";
                    _coinType.MakePixelPerfect();
                    break;
                case ItemCode.COIN_04:
                    _coinType.gameObject.SetActive(true);
                    _coinType.spriteName = "com_gui_Tbox_Text07";
                    _coinType.MakePixelPerfect();
                    break;
            }
            // テキスト
            _getNumTxt.SetActive( true );
            // Coins show their amount through the numeric label next to the "get" caption. The
            // point marker, fever marker and "×N" item-count label are hidden.
            _getNum.gameObject.SetActive(true);
            _getNum.text = item.val.ToString();
            _getPt.SetActive( false );
            _nullFever.SetActive( false );
            _itemNum.gameObject.SetActive( false );
        } else if( item.type == TreasureKind.event_point ) {
            // テキスト
            _getPt.SetActive( true );
            // Event points reuse the numeric label with the point marker instead of the coin
            // caption.
            _getNum.gameObject.SetActive(true);
            _getNum.text = item.val.ToString();
            // FEVER
            if ( item.fever > 0.0f ) {
                _nullFever.SetActive( true );
                // `_greatFever` is shown only when the fever value is above the normal-fever
                // threshold in the game info cover data. If that cover data is null the great
                // marker stays off. When fever is zero or less, only `_nullFever` is touched.
                if(
                    (null != DataManager.gameinfo.cover) &&
                    item.fever > DataManager.gameinfo.cover.normal_fever) {
                    _greatFever.SetActive( true );
                } else {
                    _greatFever.SetActive( false );
                }

            } else {
                _nullFever.SetActive( false );
            }

            _coinType.gameObject.SetActive(false);
            _getNumTxt.SetActive( false );
            _itemNum.gameObject.SetActive( false );

        } else {
            // テキスト
            _coinType.gameObject.SetActive(false);
            // All other rewards, gold included since its type is not `item`, hide every numeric
            // widget. Only item rewards with more than one unit get a count text below.
            _getNumTxt.SetActive( false );
            _getNum.gameObject.SetActive(false);
            _nullFever.SetActive( false );
            _getPt.SetActive( false );
            // For example, an item with `val` 3 activates the count label. The localized template
            // is filled with "3", and the three `STRENGTH` item ids use a different template from
            // every other item.
            if ( item.type == TreasureKind.item && item.val > 1 ) {
                _itemNum.gameObject.SetActive( true );
                if( item.id == (int)(ItemCode.STRENGTH_01)
                 || item.id == (int)(ItemCode.STRENGTH_02)
                 || item.id == (int)(ItemCode.STRENGTH_03) ) {
                    // 武将原子ドロップアイテム
                    _itemNum.text = StrFormat.Replace( Localization.instance.Get("ID_UI_PIECE_ACQUIRED"), item.val.ToString() );
                } else {
                    _itemNum.text = StrFormat.Replace( Localization.instance.Get("ID_UI_ONE_ACQUIRED"), item.val.ToString() );
                }
            } else {
                _itemNum.gameObject.SetActive( false );
            }
        }

        // 背景
        _fadeBG.SetActive( setBG );
        // Kept so that `Update` and `SkipAnimation` can reapply the background when playback
        // actually begins.
        _setBG = setBG;

        // アニメーション
        if ( (int)( item.treasure ) == 0 || item.treasure == TreasureType.Max ) { // 引数が異常な場合は、Normalとして扱う
            // A treasure value of 0 or `Max` is treated as Normal, so the clip index below never
            // comes from those two values. This assignment is written into the `item` passed in.
            item.treasure = TreasureType.Normal;
        }
        // Clip names count from zero while treasure values count from one. For example, a treasure
        // value of 2 gives index 1 and the name "TreasurBox01".
        int index = (int)( item.treasure ) - 1;
        _animName = string.Format( "TreasurBox{0:D2}", index );
        _playAnim = false;
        // Stopping here, together with clearing `_playAnim`, cancels both a delayed start and a
        // clip already running from an earlier `Initialize`.
        _animation.Stop();
    }

    public ItemDetail GetTreasureItem()
    {
        return _getItem;
    }

    /// <summary>
    /// Taps can skip ahead unless the two-argument overload is used with false.
    /// </summary>
    public void StartAnimation( float delay )
    {
        StartAnimation( delay, true );
    }

    /// <summary>
    /// `delay` is in seconds and counted down by `Update` with `Time.deltaTime`. A delay of zero or
    /// less starts playback on the next `Update`. Calling this again before playback restarts the
    /// countdown.
    /// </summary>
    public void StartAnimation( float delay, bool stopOnTap )
    {
        _playAnim  = true;
        _counter   = delay;
        _stopOnTap = stopOnTap;
    }

    public void SkipAnimation()
    {
        // If the delayed start has not happened yet, the box is shown and the clip started right
        // away, without the opening sound that `Update` plays.
        if ( _playAnim ) {
            _nullItem.SetActive( true );
            _fadeBG.SetActive( _setBG );
            _animation.Play( _animName );
            _playAnim = false;
        }

        // Moves the clip to its last frame and samples it, so the end pose is applied at once
        // rather than on the next animation update. This relies on `Initialize` having set
        // `_animName` to a clip that exists on `_animation`.
        AnimationState state = _animation[_animName];
        state.time = state.length;
        _animation.Sample();
    }

    public bool IsAnimationEnd()
    {
        // A pending start counts as not finished. Otherwise the result is true whenever no clip is
        // playing, which also holds before `StartAnimation` has ever been called.
        if ( _playAnim ) {
            return false;
        }
        return ( _animation.isPlaying == false );
    }

    private void TreasureBox_OnFingerTap( int fingerIndex, Vector2 fingerPos )
    {
        // Taps do nothing unless tap skipping is enabled for this playback and a clip is running.
        if ( ( _stopOnTap == false ) || ( _animation.isPlaying == false ) ) {
            return;
        }

        // Only a tap while the clip time is strictly between 0.317 and 2.183 seconds jumps it to
        // 2.183. Clearing `_stopOnTap` then allows just one skip per start. Taps outside the
        // window leave skipping enabled.
        if ( _animation[_animName].time > 0.317f && _animation[_animName].time < 2.183f ) {
            _animation[_animName].time = 2.183f;
            _stopOnTap = false;
        }
    }
}
