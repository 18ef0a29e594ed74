/*
 * Runs a supporter picker for one party. Candidate cards from PartyManager fill a pool of at most
 * 13 reusable items, and each item is marked selectable, selected, blocked or over cost; taps
 * assign or clear the current member's supporter. Initialize must run before CreateCardList, which
 * reads the saved sort and filter and rebuilds the pool and scroll bar. Show then loads textures
 * and sets _updatePanel so that Update acts. Update watches the centre item, and ReplaceTexture
 * moves the item leaving one end to the other end with the next card. The sort drums, confirm
 * dialog and ability tooltip are built lazily.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelSupporterSelect : MonoBehaviour 
{
	// 定数定義
	private readonly float _scrollBarSize = 520f;
	/// <summary>
	/// Size of the item pool. No more list objects than this are created; with more cards,
	/// ReplaceTexture recycles them instead.
	/// </summary>
	private readonly int _itemNum = 13;

	// 外部参照のオブジェクト
	public GameObject	_nullSelector;		// 親GameObject
	public GameObject	_nullSelItem;		// 現在のサポーター表示用

	public GameObject	_nullSortSelect;	// ソート/フィルター表示親						
	public GameObject	_btnSort;			// ソート/フィルター表示ボタン
	public UILabel		_txtFilterType;		// 絞込みテキスト
	public UILabel		_txtSortType;		// 並び替えテキスト
	public UILabel		_txtCost;			// cost表示
	public GameObject	_nullCommonDialog;	// 確認ウィンドウ生成用
	public UIDraggablePanel	_listPanel;		// カード表示のパネル
	public UIGrid		_listRoot;			// カード表示の親
	
	public GameObject	_nullScrollBar;		// スクロールバー親
	public Transform	_transScrollBar;	// スクロールバー表示
	public Transform	_scrollBorderLeft;	// 左端
	public Transform	_scrollBorderRight;	// 右端

	public GameObject _noCardInfo;			// カード所持0枚時
	
	// ベースアビリティ（CardInfo等とは別管理）
	public TweenScale	_tweenBaseAbi;		// トゥイーン
	public Transform	_abiInfoWindow;		// アビリティ説明ウィンドウ
	public Transform	_transAbiName;		// アビリティ名表示
	public UILabel		_baseAbiTitle;		// アビリティ名
	public UILabel		_baseAbiInfo;		// アビリティ説明
	public UISprite		_abiNameBaseSprite;	// アビリティ名表示の背景
	public UISprite		_abiInfoBaseSprite;	// アビリティ説明表示の背景

	// 内部変数
	private Transform		_panelTrans;		// dragpanelのトランスフォーム
	private Transform		_transAbiTxt;		// アビリティ説明(内容)トランスフォーム

	private CardResourceManager _resourceManager;
	private GameObject		_parentObj;
	private PartyManager	_partyManager;
	private PartyManager.MemberData _selectedBase;

	private CardListItem				_selectedItem;		// 現在設定中のベースサポーター
	private List<PartyManager.MemberData> 	_cardList;
	private List<SupporterSelectItem>		_listItems;
	
	private DrumRoll		_filterSelectRoll;
	private DrumRoll		_sortSelectRoll;
	private GameObject		_fadeBG;
	private PartyManager.SupportFilterType	_curFilter;
	private PartyManager.SupportSortType	_curSort;

	private PanelCommonDialog	_panelCommon;		// サポーターセット確認時に表示
	
	private int _curPartyIdx;
	private int _totalCost;
	private int _maxCost;
	private int _totalCardNum;

	// カードスクロール制御
	private int _leftMostIdx;
	/// <summary>
	/// With _leftMostIdx, these are the card-list indices held by the outermost pool items.
	/// CreateCardList sets them to 0 and 12, and Update shifts both by one per recycle, so the
	/// window stays 13 cards wide.
	/// </summary>
	private int _rightMostIdx;
	/// <summary>
	/// Pool index, not card index, of the item currently at the centre. Update tests only this
	/// item's position, and the index wraps modulo _itemNum as items are recycled. It is -1 until
	/// CreateCardList runs.
	/// </summary>
	private int _anchorIdx;
	/// <summary>
	/// Horizontal thresholds for the anchor item, set in Initialize as plus or minus 300 multiplied
	/// by the UI root's x scale.
	/// </summary>
	private float _borderLeft;
	private float _borderRight;
	private bool _updateScrollBar;
	private float _scrollStep;
	/// <summary>
	/// Computed in CreateCardList as minus cellWidth times (card count - 3.8); UpdateScrollBar
	/// switches to its end regime past this value.
	/// </summary>
	private float _scrollPosMax;	// 右端に寄った時のx座標
	/// <summary>
	/// Gate for Update and OnButtonSelect. Show sets it and Hide clears it.
	/// </summary>
	private bool _updatePanel;

	/// <summary>
	/// Job type and home of the base member's character. SetSelectedItem reads them, and they are
	/// passed to every list item when it is set up.
	/// </summary>
	private int _baseJobType;
	private int _baseHomeId;
	
	// Abi関係
	private readonly float	_abiWindowMin = 150f;	// ウィンドウ最低サイズ
	/// <summary>
	/// Line count above which AdjustBaseAbiWindowSize grows the ability window.
	/// </summary>
	private readonly int	_abiTxtLineMin = 4;		// ウィンドウ拡大開始行数
	private readonly Color	_activeAbiCol = new Color(1.0f, 0.643f, 0.18f, 1.0f);

	/// <summary>
	/// Caches transforms and resets state. The anchor starts at -1, and the scroll bar and ability
	/// tooltip start hidden until a list is built or a tooltip is requested.
	/// </summary>
	void Awake()
	{
		_panelTrans = _listPanel.transform;
		_transAbiTxt = _baseAbiInfo.transform;
		_cardList = new List<PartyManager.MemberData>();
		_listItems = new List<SupporterSelectItem>();
		_selectedBase = null;
		_selectedItem = null;
		_filterSelectRoll = null;
		_sortSelectRoll = null;
		_fadeBG = null;
		_panelCommon = null;

		_leftMostIdx = 0;
		_rightMostIdx = 0;
		_anchorIdx = -1;
		_curPartyIdx = 0;
		_totalCost = 0;
		_maxCost = 0;

		_updateScrollBar = false;
		_nullScrollBar.SetActive(false);
		_updatePanel = false;

		_baseJobType = 0;
		_baseHomeId = 0;

		_tweenBaseAbi.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Stores the collaborators used by every later call, so this must run before CreateCardList.
	/// The thresholds scale with the UI root: with a root x scale of 0.002 they become -0.6 and
	/// 0.6.
	/// </summary>
	public void Initialize( Transform uiRoot, GameObject parent, PartyManager partyManager, CardResourceManager resourceManager )
	{
		_parentObj = parent;
		_partyManager = partyManager;
		_resourceManager = resourceManager;
		_borderLeft = -300f * uiRoot.localScale.x;
		_borderRight = 300f * uiRoot.localScale.x;

		_curPartyIdx = 0;
		_totalCost = 0;
		_maxCost = 0;
		_totalCardNum = 0;
		_updatePanel = false;
	}

	/// <summary>
	/// Rebuilds the list for a party. SetSelectedItem runs before the items are set up because it
	/// fills _selectedBase, _baseJobType and _baseHomeId, which every item uses. Textures are not
	/// loaded here; callers follow with Show or SetCardTex.
	/// </summary>
	public void CreateCardList( int partyIdx )
	{
		_curPartyIdx = partyIdx;

		// cost等の表示 -------------------------------------------
		SetConstInfo();
		SetSelectedItem();

		// 表示アンカー位置
		_leftMostIdx = 0;
		_rightMostIdx = _itemNum - 1;
		_anchorIdx = 0;

		// ソート条件取得 -----------------------
		_curSort = (PartyManager.SupportSortType)PlayerPrefs.GetInt( "SupporterSort", 0 );
		// Sort and filter persist in PlayerPrefs and default to index 0. SelectFilter and
		// SelectSort write these keys before calling back into this method.
		_curFilter = (PartyManager.SupportFilterType)PlayerPrefs.GetInt( "SupporterFilter", 0 );

		_cardList = _partyManager.GetSupporterList( _curSort, _curFilter, _curPartyIdx );
		
		// 各ラベル反映
		_txtFilterType.text = PartyManager._supFilterTxt[(int)_curFilter];
		_txtSortType.text = PartyManager._supSortTxt[(int)_curSort];

		// カードのセットアップ。
		if( _cardList == null || _cardList.Count == 0 )
		{// 0枚の時
			// With no cards, every pooled item is destroyed, leaving _listItems empty.
			_totalCardNum = 0;
			// リスト破棄
			DestoryAllCardList();
		}
		else
		{
			_totalCardNum = _cardList.Count;
		}

		// テクスチャアンロード
		_resourceManager.UnloadResouces( 0, true );

		// The empty case resets the position and returns early, leaving the no-card notice visible
		// and the scroll bar off.
		if( _totalCardNum == 0 )
		{// リストが一枚もない場合
			_noCardInfo.SetActive( true );
			_nullScrollBar.SetActive( false );
			_updateScrollBar = false;
			ResetListPositon();
			return;
		}
		else
		{
			_noCardInfo.SetActive( false );	
		}

		// リストを生成 -------------------------------------------------------------
		GameObject listItem = null;
		SupporterSelectItem itemComp = null;
		// Existing pool items are reused first, and only the shortfall is instantiated. The prefab
		// is loaded once, on first need.
		int listCount = _listItems.Count;
		float scrollBorderLeft = _scrollBorderLeft.position.x;
		float scrollBorderRight = _scrollBorderRight.position.x;

		int itemNum = _itemNum;
		// Example: with 5 cards only 5 items are set up, and the removal loop below destroys any
		// pool items from index 5 upward.
		if( _itemNum > _totalCardNum )
		{// リストの中身が少ないときは、数を減らす
			itemNum = _totalCardNum;
		}

		GameObject parentObj = _listRoot.gameObject;
		GameObject prefabObj = null;
		
		for( int idx = 0 ; idx < itemNum ; ++idx )
		{
			if( idx >= listCount )
			{// リストを追加
				if( prefabObj == null )
				{
					prefabObj = Resources.Load( "2D/Prefab/Party/SupporterListItem" ) as GameObject;
				}

				listItem = NGUITools.AddChild( parentObj, prefabObj );
				itemComp = listItem.GetComponent<SupporterSelectItem>();
				itemComp.Initialize( _resourceManager, base.gameObject, _cardList[idx], _baseJobType, _baseHomeId );
				_listItems.Add( itemComp );
			}
			else
			{
				itemComp = _listItems[idx];
				itemComp.SetCardInfo( _cardList[idx], _baseJobType, _baseHomeId );
			}

			itemComp.name = string.Format( "SupporterListItem_{0:D3}", idx );
			itemComp.SetScrollBorder( scrollBorderLeft, scrollBorderRight );
			// Marks the item whose card is the base member's current supporter.
			if( _selectedBase != null && _selectedBase._supporterCardIdx == _cardList[idx]._cardInfo.idx )
			{
				itemComp.SetSelectButtonState( true );
			}
			else
			{
				itemComp.SetSelectButtonState( false );
			}
		}

		// 余分な分は消す
		for( int idx = listCount - 1 ; idx >= _totalCardNum ; --idx )
		{
			// The loop walks backwards so that removing by index does not shift items still to be
			// visited.
			_listItems[idx].gameObject.SetActive( false );
			NGUITools.Destroy( _listItems[idx].gameObject );
			_listItems.Remove( _listItems[idx] );
		}

		// 位置合わせ
		_listRoot.Reposition();
		// ResetListPositon re-enables the panel, so the small-list branch below must disable it
		// afterwards.
		ResetListPositon();
		
		// アンカー
		if( _totalCardNum > _itemNum )
		{
			// Centre of the pool, which is 6 for 13 items. When all cards fit, the anchor stays 0,
			// and Update's recycling test never runs.
			_anchorIdx = (_itemNum - 1) / 2;
		}

		// スクロールバー
		if( _totalCardNum > 3 )
		{
			// Example with 20 cards: the step is 520 / 20 = 26, the bar width is 26 * 3.8 = 98.8,
			// and the scroll limit is -(20 - 3.8) = -16.2 cell widths.
			_updateScrollBar = true;
			_scrollStep = _scrollBarSize / (float)_totalCardNum;
			Vector3 scale = _transScrollBar.localScale;
			scale.x = _scrollStep * 3.8f;
			_transScrollBar.localScale = scale;
			_scrollPosMax = -(
								_listRoot.cellWidth * (float)(_totalCardNum) 
								- _listRoot.cellWidth * 3.8f
							);
		}
		else
		{
			_updateScrollBar = false;
			// Three or fewer cards fit on screen, so dragging is switched off.
			_listPanel.enabled = false;
		}

		_nullScrollBar.SetActive( _updateScrollBar );
	}
	
	/// <summary>
	/// Makes the panel visible and loads textures before setting _updatePanel, so Update and taps
	/// act only afterwards.
	/// </summary>
	public void Show()
	{
		_nullSelector.SetActive( true );

		// カードテクスチャの読み込み
		SetCardTex();
		_updatePanel = true;
	}

	/// <summary>
	/// Drops both drums and turns the fade off without fading, closes the tooltip and clears
	/// _updatePanel. The sort panel's collider is the open flag that Update checks, so it is
	/// disabled here.
	/// </summary>
	public void Hide()
	{
		_nullSelector.SetActive( false );
		if( _filterSelectRoll != null )
		{
			_filterSelectRoll.Dismiss( false );
		}
		if( _sortSelectRoll != null )
		{
			_sortSelectRoll.Dismiss( false );
		}
		if( _fadeBG != null )
		{
			_fadeBG.SetActive( false );		// フェードさせない。
		}
		_nullSortSelect.collider.enabled = false;

		// アビリティ情報
		DismissAbiInfo();
		_updatePanel = false;
	}

	/// <summary>
	/// Enables each pooled item and recomputes its selection state, then loads the base member's
	/// texture.
	/// </summary>
	public void SetCardTex()
	{
		for( int idx = 0 ; idx < _listItems.Count ; ++idx )
		{
			_listItems[idx].EnableItem();
			ResetCardState( idx );
		}

		if( _selectedItem != null )
		{
			_selectedItem.SetCardTex( true );
		}
	}

	/// <summary>
	/// The back key closes the innermost layer first: the sort panel, then the confirm dialog, and
	/// only otherwise leaves the screen. It is ignored while blocked or mid-transition.
	/// </summary>
	void Update()
	{
		if( !_updatePanel )
		{
			return;
		}

		// 戻り処理
		if( SequenceManager.IsAndroidBack() 
			&& !SequenceManager.GetBlockFlag()
			&& SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max )
		{
			if( _nullSortSelect.collider.enabled )
			{// ソートウィンドウ表示中
				DismissSortPanel();
			}
			else if( _panelCommon != null )
			{// 確認ダイアログ表示中
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				_panelCommon.Dismiss(true);
				_panelCommon = null;
			}
			else
			{// 終了
				Back();
			}
		}

		// カードリストスクロール
		if( _totalCardNum > _itemNum )
		{
			// Only the anchor's position is checked. Once it passes a border and more cards exist
			// in that direction, the window shifts by one and the far item is recycled; at most
			// one shift happens per frame.
			float x = _listItems[_anchorIdx].GetCurrentPosX();

			if( _rightMostIdx < _totalCardNum - 1 && x < _borderLeft )
			{
				// The indices move before ReplaceTexture runs, because it reads _rightMostIdx or
				// _leftMostIdx as the card to show.
				_leftMostIdx++;
				_rightMostIdx++;
				ReplaceTexture( 1 );
			}
			else if( _leftMostIdx > 0 && x > _borderRight )
			{
				_leftMostIdx--;
				_rightMostIdx--;
				ReplaceTexture( -1 );
			}
		}

		// スクロールバー
		if( _updateScrollBar )
		{
			UpdateScrollBar();
		}
	}

	// ********************************************************************************
	// ---------------------------------------------------- リスト更新
	// コスト等の大雑把な情報を設定する。
	private void SetConstInfo()
	{
		// Reads the party cost and the player's cost cap. _totalCost feeds the cost-over test in
		// ResetCardState.
		_totalCost = _partyManager.GetTotalPartyCost( _curPartyIdx );
		_maxCost = DataManager.user.player.costMax;
		_txtCost.text = _totalCost + "/" + _maxCost;
	}

	// 現在のサポーターのセットアップを行う。
	private void SetSelectedItem()
	{
		// Fetches the member whose supporter is being chosen; it is dereferenced right away, so a
		// target must exist. The top display item is created once and reused on later calls.
		_selectedBase = null;
		_selectedBase = PartyManager.GetSupporterTarget();

		charaParameter charaParam = DataManager.chara.get( _selectedBase._cardInfo.ID );
		if( charaParam != null )
		{
			_baseJobType = charaParam.jobtype;
			_baseHomeId = charaParam.home;
		}

		if( _selectedItem == null )
		{
			GameObject item = NGUITools.AddChild
				( _nullSelItem, Resources.Load( "2D/Prefab/Party/CardListItem") as GameObject );
			item.name = "SupporterBase";
			_selectedItem = item.GetComponent<CardListItem>();
		}

		_selectedItem.Initialize( _resourceManager, base.gameObject, _selectedBase, true );
		_selectedItem.SetupSupporterBase();
		DismissAbiInfo();
	}

	// エレメント状態セットアップ
	private void ResetCardState( int idx )
	{
		// Chooses one state per item, in priority order: below the level floor, this member's
		// current supporter, same character as a supporter in the party, same character as a party
		// member, then cost. supCost is the cost of the supporter being replaced, or zero if there
		// is none.
		CardInfo cardInfo = _listItems[idx].GetCardInfo();
		int charaId = cardInfo.ID;
		int supCost = 0;
		if( _selectedBase != null
			&& _selectedBase._supporterCardIdx > 0 )
		{
			charaParameter charaParam = DataManager.chara.get( _selectedBase._supporterCharaId );
			if( charaParam != null )
			{
				supCost = charaParam.sup_cost;
			}
		}

		bool selecting = false;
		if( cardInfo.lv < PartyManager._supporterReqLv )
		{// レベル下限未満
			string text = "等级" + PartyManager._supporterReqLv + "\n以上\n可以被设定";
			_listItems[idx].SetSelectState( CardSelectState.SelectState.InvalidCard, text );
		}
		else if( _selectedBase != null
			&& _selectedBase._supporterCardIdx == cardInfo.idx )
		{// 選択中
			string text = "　";
			_listItems[idx].SetSelectState( CardSelectState.SelectState.Select, text );
			selecting = true;
		}
		else if( _partyManager.IsExistSameCharaInSupporter( _curPartyIdx, charaId ) == true )
		{// 同じキャラクターが設定済み
			// 現在被っているキャラ未設定状態
			if( _selectedBase._supporterCharaId == charaId )
			{
				// Another card of the character already supporting this member; it is left plain
				// so it can replace that supporter.
				_listItems[idx].SetSelectState( CardSelectState.SelectState.None );
			}
			// 被っているキャラ設定済み
			else if( _partyManager.IsExistInSupporter( _curPartyIdx, cardInfo.idx ) == true )
			{
				// This card itself supports another member. SelectItem treats this state as a move
				// that needs confirmation.
				_listItems[idx].SetSelectState( CardSelectState.SelectState.IsSupporter );
			}
			else
			{
				string text = "队伍中\n存在已经被\n设定的角色";
				_listItems[idx].SetSelectState( CardSelectState.SelectState.SameCharacter, text );
			}
		}
		else if( _partyManager.IsExistInParty( _curPartyIdx, charaId ) )
		{// パーティにすでに含まれている
			string text = "无法选择\n相同队伍\n中的角色";
			_listItems[idx].SetSelectState( CardSelectState.SelectState.SameCharacter, text );
		}
		else
		{// 選択可能状態
			// Cost if this card replaced the current supporter. Example: total 80, current
			// supporter 10 and this card 15 give 85, which is over cost if the cap is below 85.
			int cost = _totalCost - supCost + _listItems[idx].GetCost();
			if( cost > _maxCost )
			{// コスト超過
				_listItems[idx].SetSelectState( CardSelectState.SelectState.CostOver );
			}
			else
			{
				_listItems[idx].SetSelectState( CardSelectState.SelectState.None );
			}
		}

		// 選択ボタン
		_listItems[idx].SetSelectButtonState( selecting );
	}

	// リストの位置を初期に戻す
	private void ResetListPositon()
	{
		// Moves the panel by the negative of its local offset, returning it to the origin without
		// the spring animation.
		_listPanel.enabled = true;
		_listPanel.DisableSpring();
		Vector3 restrictOffset = _listPanel.transform.localPosition;
		restrictOffset *= -1f;
		_listPanel.MoveRelative( restrictOffset );
	}

	/// <summary>
	/// Destroys every pooled item's GameObject and empties the list.
	/// </summary>
	private void DestoryAllCardList()
	{
		for( int idx = 0 ; idx < _listItems.Count ; ++idx )
		{
			_listItems[idx].gameObject.SetActive( false );
			NGUITools.Destroy( _listItems[idx].gameObject );
		}
		_listItems.Clear();
	}

	/// <summary>
	/// Recycles one pool item for a one-step scroll. Going right with anchor 6, item (13 + 0) % 13
	/// = 0 is the leftmost; it is placed one cell right of item (6 + 6) % 13 = 12, the anchor
	/// becomes 7, and the item shows card _rightMostIdx. Going left with anchor 7, item (7 + 6) %
	/// 13 = 0 is the rightmost; it is placed one cell left of item 1, and the anchor returns to 6.
	/// </summary>
	private void ReplaceTexture( int direction )
	{
		// サポートテクスチャは全て解放
		_resourceManager.UnloadResouces(30, false);

		int replaceTexIdx = 0;
		int showCardIdx = 0;
		int halfItemNum = (_itemNum - 1) / 2;
		SupporterSelectItem item = null;

		if( direction > 0 )
		{// 右スクロール
			replaceTexIdx = (_itemNum + (_anchorIdx - halfItemNum)) % _itemNum;
			showCardIdx = _rightMostIdx;
			item = _listItems[replaceTexIdx];
			int posIdx = (_anchorIdx + halfItemNum) % _itemNum;
			float newPosX = _listItems[posIdx].GetLocalPositionX();
			newPosX += _listRoot.cellWidth;
			item.SetLocalPositionX( newPosX );
			_anchorIdx = (_anchorIdx + 1) % _itemNum;
		}
		else
		{// 左スクロール
			replaceTexIdx = (_anchorIdx + halfItemNum) % _itemNum;
			showCardIdx = _leftMostIdx;
			item = _listItems[replaceTexIdx];
			int posIdx = ( _itemNum + (_anchorIdx - halfItemNum) ) % _itemNum;
			float newPosX = _listItems[posIdx].GetLocalPositionX();
			newPosX -= _listRoot.cellWidth;
			item.SetLocalPositionX( newPosX );
			_anchorIdx = ( _itemNum + (_anchorIdx - 1) ) % _itemNum;
		}

		item.name = string.Format( "CardListItem_{0:D3}", showCardIdx );
		item.SetCardInfo( _cardList[showCardIdx], _baseJobType, _baseHomeId );
		item.SetCardTex( true );
		// State is recomputed for the replaced slot because it now holds a different card.
		ResetCardState( replaceTexIdx );
	}

	/// <summary>
	/// Maps the panel offset to the bar in three regimes: pulled past the start, pulled past the
	/// end, and normal scrolling. In the first two the bar shrinks as the overshoot grows, but
	/// never below 16 units.
	/// </summary>
	private void UpdateScrollBar()
	{
		float posX = _panelTrans.localPosition.x;
		
		Vector3 pos = _transScrollBar.localPosition;
		Vector3 scale = _transScrollBar.localScale;
	
		if( posX >= -10.0f )
		{// 開始直後なのでスクロールバーは動かさない
			pos.x = 0f;
			// Example: pulled 52 to the right, (1 - 52 / 520) * 98.8 = 88.9, so the bar narrows
			// while staying at 0.
			float xNow = 1f - posX / _scrollBarSize;
			xNow *= _scrollStep * 3.8f;
			if( xNow < 16.0f )
			{
				xNow = 16.0f;	// 最低サイズ
			}
			scale.x = xNow;
			_transScrollBar.localScale = scale;
		}
		else if( posX <= _scrollPosMax )
		{// 右端到達後
			float xNow = 1f - Mathf.Abs( posX - _scrollPosMax ) / _scrollBarSize;
			xNow *= _scrollStep * 3.8f;
			if( xNow < 16.0f )
			{
				xNow = 16.0f;	// 最低サイズ
			}
			scale.x = xNow;
			_transScrollBar.localScale = scale;
			
			// Keeps the bar's right edge fixed at the track end as the bar shrinks.
			pos.x = _scrollBarSize - scale.x;
		}
		else
		{// スクロール中
			// Example: five cells scrolled with a step of 26 puts the bar at 130.
			pos.x = ( -posX / _listRoot.cellWidth * _scrollStep );

			float xNow = _scrollStep * 3.8f;
			if( xNow < 16.0f )
			{
				xNow = 16.0f;	// 最低サイズ
			}
			scale.x = xNow;
			_transScrollBar.localScale = scale;
		}
		_transScrollBar.localPosition = pos;
	}

	// ********************************************************************************
	// ---------------------------------------------------- 選択/キャンセル

	// カードのメニュー選択時
	private void SelectItem( SupporterSelectItem item )
	{
		// Handles a tap on a candidate. A card already supporting another member asks for
		// confirmation before moving it. Any other state toggles: tapping the current supporter
		// clears it, and tapping any other card assigns it.
		if( _selectedBase == null )
		{
			return;
		}
		CardInfo cardInfo = item.GetCardInfo();
		if( cardInfo == null )
		{
			return;
		}
	
		long selectedCardIdx = cardInfo.idx;
		long curSelectedCard = -1;
		if( _selectedBase != null )
		{
			curSelectedCard = _selectedBase._supporterCardIdx;
		}
	
		if( item.GetSelectState() == CardSelectState.SelectState.IsSupporter )
		{// サポーター設定済み
			// The member this card currently supports. If there is none, nothing happens.
			PartyManager.MemberData currentBase = _partyManager.GetSupporterBase( _curPartyIdx, selectedCardIdx );
			if( currentBase == null )
			{
				return;
			}

			CreateCommonDialog();
			string text = NGUIFontColorTag.blue + currentBase._cardName + "[-]和\n";
			text += "结成羁绊的角色。\n";
			text += NGUIFontColorTag.blue + currentBase._cardName + "[-]的设定被取消了\n" ;
			text += "确认吗？";

			Action<bool> action = ( bool ret ) =>
				{
					// The callback may run after this component is destroyed; Unity's overloaded
					// null comparison catches that case.
					DebugUtils.Assert( this != null , Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null )
					{
						return;
					}

					// The dialog reference is cleared so that the back key and the next
					// CreateCommonDialog see no dialog.
					_panelCommon.Dismiss( true );
					_panelCommon = null;

					if( ret )
					{// 設定
						SoundManager.GetSePlayer().PlaySE("SE_FIX");
						// The other member is cleared first and then this member is assigned, so
						// the card stays on one member only.
						currentBase.SetSupporter( -1 );
						_selectedBase.SetSupporter( selectedCardIdx );
						SetSelectedSupporter();
					}
					else
					{// キャンセル
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					}
				};
			_panelCommon.SetCommonDialog
				( action, PanelCommonDialog.TitleType.None, string.Empty, text, true, true );

			_panelCommon.SetOKButtonTxt( Localization.instance.Get( "ID_UI_YES" ) );
			_panelCommon.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_NO" ) );
		}
		else
		{
			// 選択状態が以前と同じだった場合は未選択状態にする
			if( selectedCardIdx == curSelectedCard )
			{
				_selectedBase.SetSupporter( -1 );
			}
			else
			{
				_selectedBase.SetSupporter( selectedCardIdx );
			}
			SetSelectedSupporter();
		}
	}

	/// <summary>
	/// Refreshes everything a supporter change affects: the base display, the cost text and every
	/// pooled item's state. The items must be redone because the cost and duplicate tests depend on
	/// the new supporter.
	/// </summary>
	private void SetSelectedSupporter()
	{
		_selectedItem.SetCardInfo( _selectedBase, true );
		_selectedItem.SetupSupporterBase();
		_selectedItem.SetCardTex( true );
		SetConstInfo();
		CardInfo cardInfo = null;

		for( int idx = 0 ; idx < _listItems.Count ; ++idx )
		{
			cardInfo = _listItems[idx].GetCardInfo();
			if( _selectedBase != null
				&& _selectedBase._supporterCardIdx == cardInfo.idx )
			{
				_listItems[idx].SetSelectButtonState( true );
			}
			else
			{
				_listItems[idx].SetSelectButtonState( false );
			}
			ResetCardState( idx );
		}
		DismissAbiInfo();
	}

	// カード詳細の表示
	private void OnButtonSelect( CardListItem listItem )
	{
		// Ignored while hidden. Otherwise the member data goes to the parent by SendMessage with
		// the default options, so the parent needs a ShowCardInfo receiver.
		if( !_updatePanel )
		{
			return;
		}
		
		PartyManager.MemberData cardInfo = listItem.GetMemberData();
		if( cardInfo != null )
		{
			_parentObj.SendMessage( "ShowCardInfo", cardInfo );
		}
	}

	/// <summary>
	/// Closes the ability info of every item except the tapped one.
	/// </summary>
	private void SelectAbility( SupporterSelectItem item )
	{
		for( int idx = 0 ; idx < _listItems.Count ; ++idx )
		{
			if( _listItems[idx] == item )
			{
				continue;
			}

			_listItems[idx].CloseAbilityInfo();
		}
	}

	// ---------------------------------------------------- sortメニュー処理
	// sort選択処理
	private void BringSortList()
	{
		// Opens the filter and sort drums, building them once from the prefab and reusing them
		// afterwards. The method names SelectFilter and SelectSort are handed to the drums
		// together with this object. Enabling the sort panel's collider marks the panel as open.
		if( !_btnSort.collider.enabled )
		{
			return;	// カード詳細中等は無視
		}

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		if( _sortSelectRoll == null )
		{
			GameObject panelRoll_double = NGUITools.AddChild
				( _nullSortSelect, Resources.Load( "2D/Prefab/Party/Panel_DrumRoll_double" ) as GameObject );
			panelRoll_double.name = "Panel_DrumRoll_double";

			// フィルター
			Transform filterRoot = panelRoll_double.transform.FindChild( "DrumRoot01" );
			_filterSelectRoll = filterRoot.GetComponent<DrumRoll>();
			
			// ソート
			Transform sortRoot = panelRoll_double.transform.FindChild( "DrumRoot02" );
			_sortSelectRoll = sortRoot.GetComponent<DrumRoll>();

			_fadeBG = panelRoll_double.transform.FindChild( "Panel_FadeBG" ).gameObject;

			List<string> filterList = new List<string>( 29 );
			List<string> sortList = new List<string>( 14 );
			string rollItemPath = "2D/Prefab/Party/DrumRollItem_Short";

			// The filter drum gets five entries and the sort drum six, taken from PartyManager's
			// long text tables.
			for( int idx = 0 ; idx < 5 ; ++idx )
			{
				filterList.Add( PartyManager._supFilterTxt_Long[idx] );
			}
			_filterSelectRoll.Initialize( filterList, (int)_curFilter, base.gameObject, "SelectFilter", rollItemPath );
			
			for( int idx = 0 ; idx < 6 ; ++idx )
			{
				sortList.Add( PartyManager._supSortTxt_Long[idx] );
			}
			_sortSelectRoll.Initialize( sortList, (int)_curSort, base.gameObject, "SelectSort", rollItemPath );
		}

		_filterSelectRoll.BringIn( (int)_curFilter );
		_sortSelectRoll.BringIn( (int)_curSort );
		_fadeBG.SetActive( true );
		_nullSortSelect.collider.enabled = true;
	}

	/// <summary>
	/// Combines the chosen filter with whatever the sort drum currently shows, or index 0 if
	/// nothing is snapped. Prefs are written first because CreateCardList reads them. SetCardTex
	/// follows because CreateCardList does not load textures.
	/// </summary>
	private void SelectFilter( DrumRollItem selectedItem )
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		int newFilterIdx = selectedItem.GetIndex();
		PartyManager.SupportFilterType newFilter = (PartyManager.SupportFilterType)newFilterIdx;
		
		DrumRollItem snapedItem = _sortSelectRoll.GetSnappedItem();
		int sortIdx = 0;
		if( snapedItem != null )
		{
			sortIdx = snapedItem.GetIndex();
		}
		PartyManager.SupportSortType newSort = (PartyManager.SupportSortType)sortIdx;

		if( _curFilter != newFilter || _curSort != newSort )
		{// 切り替え
			PlayerPrefs.SetInt( "SupporterFilter", newFilterIdx );
			PlayerPrefs.SetInt( "SupporterSort", sortIdx );
			CreateCardList( _curPartyIdx );
			SetCardTex();
			_txtFilterType.text = PartyManager._supFilterTxt[newFilterIdx];
			_txtSortType.text = PartyManager._supSortTxt[sortIdx];
		}
		// ドラムを打ち上げる
		DismissSortPanel();
	}

	/// <summary>
	/// Mirror of SelectFilter with the roles swapped. The panel closes whether or not anything
	/// changed.
	/// </summary>
	private void SelectSort( DrumRollItem selectedItem )
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		int newSortIdx = selectedItem.GetIndex();
		PartyManager.SupportSortType newSort = (PartyManager.SupportSortType)newSortIdx;

		DrumRollItem snapedItem = _filterSelectRoll.GetSnappedItem();
		int filterIdx = 0;
		if( snapedItem != null )
		{
			filterIdx = snapedItem.GetIndex();
		}
		PartyManager.SupportFilterType newFilter = (PartyManager.SupportFilterType)filterIdx;
		
		if( _curFilter != newFilter || _curSort != newSort )
		{// 切り替え
			PlayerPrefs.SetInt( "SupporterFilter", filterIdx );
			PlayerPrefs.SetInt( "SupporterSort", newSortIdx );
			CreateCardList( _curPartyIdx );
			SetCardTex();
			_txtFilterType.text = PartyManager._supFilterTxt[filterIdx];
			_txtSortType.text = PartyManager._supSortTxt[newSortIdx];
		}
		// ドラムを打ち上げる
		DismissSortPanel();
	}

	/// <summary>
	/// Closes both drums and clears the collider flag. It relies on BringSortList having created
	/// the drums and the fade.
	/// </summary>
	private void DismissSortPanel()
	{
		_filterSelectRoll.Dismiss( false );
		_sortSelectRoll.Dismiss( false );
		_fadeBG.SetActive( false );
		_nullSortSelect.collider.enabled = false;
	}

	// ---------------------------------------------------- ベースabilityメニュー
	// サポーター設定中のカードが押された時
	private void OnSupporterSelect( CardListItem item )
	{
		// Shows the supporter's ability tooltip. Nothing shows if the supporter has no parameter
		// or no ability id above zero. When the base and supporter job types differ, a red notice
		// is prepended and the window uses the inactive styling.
		int baseId = _selectedBase._cardInfo.ID;
		int supCharaId = _selectedBase._supporterCharaId;
		charaParameter supCharaParam = DataManager.chara.get( supCharaId );
		if( supCharaParam == null ||  supCharaParam.sup1 <= 0 )
		{// パラメータがないか、サポートアビリティなし
			return;
		}

		supAbilityParameter ability = DataManager.superterAbility.get( supCharaParam.sup1 );
		if( ability == null )
		{
			return;
		}

		// The ability text stores line breaks as a backslash followed by n; these become real
		// newlines here.
		string abiText = ability.text.Replace( "\\n", "\n" );
		string infoText = string.Empty;
		bool sameJob = false;

		charaParameter selectChara = DataManager.chara.get( baseId );
		if( selectChara != null && selectChara.jobtype == supCharaParam.jobtype )
		{
			infoText = abiText;
			sameJob = true;
		}
		else
		{
			infoText = NGUIFontColorTag.red + "由于职业不统一\n    未发动效果[-]\n";
			infoText += abiText;
		}

		AdjustBaseAbiWindowSize( ability.name, infoText, sameJob );

		_tweenBaseAbi.gameObject.SetActive( true );
		_tweenBaseAbi.ResetForward();
		_tweenBaseAbi.Play( true );
	}

	/// <summary>
	/// Starts the closing tween only when the tooltip is visible and last played forward, so
	/// repeated calls do nothing.
	/// </summary>
	private void DismissAbiInfo()
	{
		if( !_tweenBaseAbi.gameObject.activeSelf 
			|| _tweenBaseAbi.direction != AnimationOrTween.Direction.Forward )
		{
			return;
		}

		_tweenBaseAbi.Play( false );
	}

	/// <summary>
	/// A tap on an open tooltip closes it and plays a sound.
	/// </summary>
	private void OnTapBaseAbiInfo()
	{
		if( _tweenBaseAbi.direction != AnimationOrTween.Direction.Forward )
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		_tweenBaseAbi.Play( false );
	}

	/// <summary>
	/// Called after a reverse play, this deactivates the tooltip, which DismissAbiInfo later checks
	/// through activeSelf.
	/// </summary>
	private void TweenAbiEnd()
	{
		if( _tweenBaseAbi.direction != AnimationOrTween.Direction.Forward )
		{
			_tweenBaseAbi.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// Fits the tooltip to its texts. For the title, a y scale of 20 and a printed width of 10 give
	/// 200, which exceeds 153, so the x scale becomes 20 * 153 / 200 = 15.3, narrowing the glyphs
	/// to fit.
	/// </summary>
	private void AdjustBaseAbiWindowSize( string title, string infoTxt, bool sameJob )
	{
		_baseAbiTitle.text = title;

		Vector3 titleScale = _baseAbiTitle.transform.localScale;
		Vector2 titleSize = _baseAbiTitle.font.CalculatePrintedSize
						( title, true, UIFont.SymbolStyle.None );
		float titleTxtX = titleScale.y * titleSize.x;
		if( titleTxtX > 153f )
		{// テキストの横長が横幅に収まらない場合はフォントサイズを縮小
			titleScale.x = titleScale.y * ( 153f / titleTxtX );
		}
		else
		{
			titleScale.x = titleScale.y;
		}
		_baseAbiTitle.transform.localScale = titleScale;

		if( sameJob )
		{
			_abiNameBaseSprite.spriteName = SupporterSelectItem._activeAbi;
			_baseAbiInfo.color = Color.black;
			_abiInfoBaseSprite.color = Color.white;
		}
		else
		{
			_abiNameBaseSprite.spriteName = SupporterSelectItem._nonActiveAbi;
			_baseAbiInfo.color = SupporterSelectItem._colorDisabledAbiTxt;
			_abiInfoBaseSprite.color = SupporterSelectItem._colorDisabledAbiBase;
		}

		// 説明
		_baseAbiInfo.lineWidth = 145;
		_baseAbiInfo.text = infoTxt;

		// If ReProcessText changes the wrapped text, the line width grows by 0.7 of the font's x
		// scale and the new text is applied. The line count below comes from newText either way.
		string newText = _baseAbiInfo.processedText;
		newText = newText.ReProcessText();
		if( _baseAbiInfo.processedText != newText )
		{
			_baseAbiInfo.lineWidth += (int)( _baseAbiInfo.transform.localScale.x * 0.7f );
			_baseAbiInfo.text = newText;
		}

		char[] lineCode = new char[2]{ '\r', '\n' };
		string[] line = newText.Split( lineCode, StringSplitOptions.RemoveEmptyEntries );

		Vector3 winScale = _abiInfoWindow.localScale;
		float yShift = 0f;
		// Example: 6 lines with a font y scale of 20 give a shift of 40, window height 190, window
		// y 95, text y 152 and title y 178. Up to 4 lines keep height 150 and a shift of 0.
		if( line.Length > _abiTxtLineMin )
		{
			float fontScaleY = _baseAbiInfo.transform.localScale.y;
			yShift = ( line.Length - _abiTxtLineMin ) * fontScaleY;
			winScale.y = _abiWindowMin + yShift;
		}
		else
		{
			winScale.y = _abiWindowMin;
		}
		_abiInfoWindow.localScale = winScale;

		Vector3 winPos = _abiInfoWindow.localPosition;
		winPos.y = 75f + yShift / 2f;
		_abiInfoWindow.localPosition = winPos;

		Vector3 textPos = _transAbiTxt.localPosition;
		textPos.y = 112f + yShift;
		_transAbiTxt.localPosition = textPos;

		Vector3 titPos = _transAbiName.localPosition;
		titPos.y = 138f + yShift;
		_transAbiName.localPosition = titPos;
	}

	// ---------------------------------------------------- 確認ウィンドウ
	private void CreateCommonDialog()
	{
		// Creates the shared confirm dialog on first use. It is created again only after a caller
		// sets _panelCommon back to null.
		if( _panelCommon == null )
		{
			GameObject common = NGUITools.AddChild
				( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			common.name = "Panel_Common";

			_panelCommon = common.GetComponent<PanelCommonDialog>();
		}
	}

	// 戻る処理
	private void Back()
	{
		// Plays the cancel sound and fades out. After the transition it hides this panel and tells
		// the parent, with no error if the parent has no OnClickSupporterExit receiver.
		SequenceManager.ShowOSProgressIcon( false );
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		SequenceManager.StartTransition
			( TransitionType.Fade, () =>
	 		{
				Hide();
				_parentObj.SendMessage( "OnClickSupporterExit", SendMessageOptions.DontRequireReceiver );
			});
	}
}
