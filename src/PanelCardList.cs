/*
 * Shows the player's cards in a horizontally dragged list for the party, compose and selling
 * screens. The list reuses a pool of at most 13 item widgets instead of one widget per card.
 * InitCardList stores the sequence object and PartyManager. CreateCardList then fetches the sorted
 * and filtered card data from PartyManager, fills the pool, lays it out and sizes the scroll bar.
 * BringIn, Hide and SetCardTex work out whether each visible card can be selected. While the panel
 * is active, Update watches a middle "anchor" item and calls ReplaceTexture to move the item that
 * has scrolled off one end to the other end with the next card's data. Taps change PartyManager
 * state and send messages to the sequence object, and the sort drum rolls save the chosen filter
 * and sort and rebuild the list.
 */
using UnityEngine;
using System.Collections.Generic;

using CardSelectStateInner = CardSelectState.SelectState;

public class PanelCardList : MonoBehaviour
{
	/// <summary>
	/// Length of the scroll-bar track in bar units. CreateCardList divides it by the card count to
	/// get _scrollStep, and UpdateScrollBar uses it as the right edge.
	/// </summary>
	readonly float _scrollBarSize = 760.0f;

	public Transform _uiRoot;
	public CardResourceManager _resourceManager = null;
	public GameObject _listPanel;
	public UIGrid _listRootChara;
	/// <summary>
	/// Pool size: at most this many CardListItem widgets exist at once, and (13 - 1) / 2 = 6 is
	/// both the anchor slot and the neighbour distance used by ReplaceTexture.
	/// </summary>
	static readonly int _itemNum = 13;

	public UITweener _tweenChara;
	public UITweener _tweenSortButton;
	public GameObject _btnSort;

	public UILabel _txtFilterType;
	public UILabel _txtSortType;

	public GameObject _nullSortSelect;
	public GameObject _nullCostInfo;
	public Transform _nullCardNum;

	public UILabel _txtCost;
	public UILabel _txtCardNum;

	public UILabel _noCardInfo;

	public GameObject _nullScrollBar;
	public Transform _transScrollBar;

	public UISprite _listTag;

	public Transform _scrollBorderLeft;
	public Transform _scrollBorderRight;

	UIPanel _clippedPanel;
	UIDraggablePanel _charaPanel;
	Transform _panelTrans;

	/// <summary>
	/// Full sorted and filtered data for the current list; only the window from _leftMostIdx to
	/// _rightMostIdx of it is bound to pool items at any time.
	/// </summary>
	List<PartyManager.MemberData> _cardList;
	/// <summary>
	/// Awake sets this to Max; CreateCardList compares the new type against it to decide whether
	/// the labels and clipping must be rebuilt.
	/// </summary>
	PartyManager.ListType _listType;

	/// <summary>
	/// Receives SendMessage calls such as ShowCardInfo, SwitchList, SetBaseCharacter and the
	/// selling select/deselect messages.
	/// </summary>
	GameObject _seqObj;
	PartyManager _partyManager;
	/// <summary>
	/// Receiver and method name, set by SetTweenEventReceiver; TweenReceiverCardList messages them
	/// without requiring the method to exist.
	/// </summary>
	GameObject _tweenEventReceiver;
	string _reciverFuncName;

	/// <summary>
	/// Pool of item widgets. After recycling, a pool index no longer equals the card index it
	/// shows; ReplaceTexture keeps the two in step through the item names and _anchorIdx.
	/// </summary>
	List<CardListItem> _listItems;
	/// <summary>
	/// The five drum rolls and the fade background are created lazily by BringSortList and stay
	/// null until the sort list is first opened, so every method that touches them outside that
	/// path checks for null.
	/// </summary>
	DrumRoll _filterSelectRoll;
	DrumRoll _sortSelectRoll;
	DrumRoll _sortVoiceActorRoll;
	DrumRoll _sortGraphicDesignerRoll;
	DrumRoll _sortAbilityTypeRoll;
	GameObject _fadeBG;

	int _totalCardNum;
	/// <summary>
	/// Running count of selected cards in the compose-resource and selling lists; CreateCardList
	/// reloads it from PartyManager and OnCardTap moves it up and down.
	/// </summary>
	int _curSelectNum;
	/// <summary>
	/// Party cost total and limit from SetConstInfo, used by the cost check in ResetCardstate.
	/// </summary>
	int _totalCost;
	int _maxCost;
	PartyManager.FilterType _filterType;

	/// <summary>
	/// Card indices (into _cardList) of the first and last cards bound to the pool; Update shifts
	/// both by one whenever ReplaceTexture recycles an item.
	/// </summary>
	int _leftMostIdx;
	int _rightMostIdx;
	/// <summary>
	/// Pool index of the item whose position Update checks against the borders. It is -1 until the
	/// first list is built, 0 for lists of 13 cards or fewer, and 6 otherwise.
	/// </summary>
	int _anchorIdx;
	float _borderLeft;
	float _borderRight;

	/// <summary>
	/// Gates Update, OnButtonSelect and OnCardTap; it is true only between BringIn/Hide(false) and
	/// Dismiss/Hide(true).
	/// </summary>
	bool _updatePanel;
	bool _isPanelIn;

	/// <summary>
	/// The clip range configured on the panel, captured before SetClippingType narrows it for the
	/// selling list so that other list types can restore it.
	/// </summary>
	Vector4 _defaultClippingRange;

	/// <summary>
	/// True only when the list holds more than 3 cards; the last two fields are derived from the
	/// card count in CreateCardList.
	/// </summary>
	bool _updateScrollBar;
	float _scrollStep;
	float _scrollPosMax;

	int _curPartyIdx;

	void Awake()
	{
		_cardList = new List<PartyManager.MemberData>();

		_leftMostIdx = 0;
		_rightMostIdx = 0;
		_anchorIdx = -1;

		_totalCost = 0;
		_maxCost = 0;
		_txtCost.text = string.Empty;

		_clippedPanel = _listPanel.GetComponent<UIPanel>();
		// Captured before any type change so SetClippingType always starts from the original range
		// rather than from a previously narrowed one.
		_defaultClippingRange = _clippedPanel.clipRange;
		_charaPanel = _listPanel.GetComponent<UIDraggablePanel>();
		_panelTrans = _listPanel.transform;

		_listItems = new List<CardListItem>();

		_updatePanel = false;
		_isPanelIn = false;

		_filterSelectRoll = null;
		_sortSelectRoll = null;
		_sortVoiceActorRoll = null;
		_sortGraphicDesignerRoll = null;
		_sortAbilityTypeRoll = null;
		_fadeBG = null;

		_tweenEventReceiver = null;
		_reciverFuncName = string.Empty;

		_updateScrollBar = false;
		// The scroll bar starts hidden; CreateCardList shows it once there are enough cards.
		_nullScrollBar.SetActive(false);

		_listType = PartyManager.ListType.Max;
		_curPartyIdx = 0;
	}
	
	void Start()
	{

	}
	
	/// <summary>
	/// Must run before CreateCardList, which calls into the PartyManager stored here. It also sets
	/// the recycle borders that Update compares item positions against.
	/// </summary>
	public void InitCardList(GameObject sequenceObj, PartyManager partyManager, PartyManager.ListType type)
	{
		// setInfo
		_listType = type;
		// Applies the labels and label positions for the initial type; CreateCardList only does
		// this again when the type changes.
		SetListDispItems(type);

		_seqObj = sequenceObj;
		_partyManager = partyManager;

		_totalCardNum = 0;
		_curSelectNum = 0;

		// The recycle borders sit 300 units either side of centre, multiplied by the UI root's x
		// scale; for example, a scale of 0.5 gives -150 and 150.
		_borderLeft = -300.0f * _uiRoot.localScale.x;
		_borderRight = 300.0f * _uiRoot.localScale.x;

		_updatePanel = false;
	}

	/// <summary>
	/// Rebuilds the panel clipping from the saved default range. Only the selling list changes it,
	/// to centre y 49 and height 542 (NGUI clipRange holds centre x, centre y, width, height). The
	/// list is also moved back to local origin.
	/// </summary>
	public void SetClippingType(PartyManager.ListType type)
	{
		// The panel stays disabled while its clip range and position change, and is enabled again
		// afterwards.
		_clippedPanel.enabled = false;

		Vector4 range = _defaultClippingRange;
		if (type == PartyManager.ListType.Selling)
		{
			range.y = 49.0f;
			range.w = 542.0f;
		}
		_clippedPanel.clipRange = range;
		_listPanel.transform.localPosition = Vector3.zero;
		_clippedPanel.enabled = true;
	}

	/// <summary>
	/// Stores the party cost values that ResetCardstate uses for its cost check and shows them as
	/// "total/max", for example "38/45".
	/// </summary>
	public void SetConstInfo(int totalCost, int costMax)
	{
		_totalCost = totalCost;
		_maxCost = costMax;

		_txtCost.text = totalCost + "/" + costMax;
	}

	/// <summary>
	/// Shows the number of owned cards against the card limit, read straight from the player data,
	/// for example "120/200".
	/// </summary>
	public void SetCardNumInfo()
	{
		// 카드 所有数 : カード 所有数
		int cardNum = DataManager.user.player.card.Length;
		int cardNumMax = DataManager.user.player.cardMax;
		_txtCardNum.text = cardNum + "/" + cardNumMax;
	}

	/// <summary>
	/// Recycles at most one pool item per frame. This only happens when there are more cards than
	/// pool items, because otherwise every card already has its own widget.
	/// </summary>
	void Update()
	{
		if (_updatePanel == false) return;

		if (_totalCardNum > _itemNum)
		{
			// The anchor is the middle pool item, so its position tells when one side has run out
			// of visible items.
			float curPosX = _listItems[_anchorIdx].GetCurrentPosX();
			// Dragging left: once the anchor passes the left border and cards remain to the right,
			// the window moves one card forward and the item that left on the left is reused on
			// the right.
			if (_rightMostIdx < (_totalCardNum - 1) && curPosX < _borderLeft)
			{
				_leftMostIdx++;
				_rightMostIdx++;
				ReplaceTexture(1);
			}
			else if (_leftMostIdx > 0 && curPosX > _borderRight)
			{
				// Dragging right: the mirror case, allowed only while the window does not already
				// start at card 0.
				_leftMostIdx--;
				_rightMostIdx--;
				ReplaceTexture(-1);
			}
		}

		if (_updateScrollBar)
		{
			UpdateScrollBar();
		}
	}

	/// <summary>
	/// Plays the list and sort-button tweens forward, recalculates every item's selection state and
	/// turns on recycling and tap handling. CreateCardList should have built the pool first, or
	/// there is nothing to refresh.
	/// </summary>
	public void BringIn()
	{
		_tweenChara.gameObject.SetActive(true);
		_tweenChara.collider.enabled = true;
		_tweenChara.Play(true);

		SetCardTex();

		_btnSort.SetActive(true);
		_btnSort.collider.enabled = true;
		_tweenSortButton.Play(true);

		// 조합 일때 cost는 비활성 : 合成 であれば cost は 非活性
		if( _nullCostInfo.activeSelf == false )
		{
			// With the cost info hidden, the card-count label moves up to y 195;
			// TweenReceiverCardList moves it back to 285 when the list has fully tweened out.
			Vector3 pos = _nullCardNum.localPosition;
			pos.y = 195.0f;
			_nullCardNum.localPosition = pos;
		}
		_updatePanel = true;
	}

	/// <summary>
	/// Plays both tweens in reverse and closes any sort rolls that have been created. _updatePanel
	/// is cleared so drags no longer recycle items and taps are ignored while the panel leaves.
	/// </summary>
	public void Dismiss()
	{
		_tweenChara.collider.enabled = true;
		_tweenChara.Play(false);

		_btnSort.collider.enabled = false;
		_tweenSortButton.Play(false);

		// sort 리스트가 표시되어 있으면 숨긴다
		if (_filterSelectRoll != null)
			_filterSelectRoll.Dismiss(false);

		if (_sortSelectRoll != null)
			_sortSelectRoll.Dismiss(false);

		if (_sortVoiceActorRoll != null)
			_sortVoiceActorRoll.Dismiss(false);

		if (_sortGraphicDesignerRoll != null)
			_sortGraphicDesignerRoll.Dismiss(false);

		if (_sortAbilityTypeRoll != null)
			_sortAbilityTypeRoll.Dismiss(false);

		if (_fadeBG != null)
			_fadeBG.SetActive(false);
		// This collider doubles as the "sort list is open" flag read by IsSortListIn.
		_nullSortSelect.collider.enabled = false;

		_updatePanel = false;
	}

	/// <summary>
	/// Shows or hides the list at once, without playing the list tween. Hiding closes the sort
	/// rolls and stops updates. Showing brings the sort button back and refreshes every item's
	/// selection state.
	/// </summary>
	public void Hide(bool hide)
	{
		_tweenChara.gameObject.SetActive(!hide);
		if (hide)
		{
			if (_filterSelectRoll != null)
				_filterSelectRoll.Dismiss(false);

			if (_sortSelectRoll != null)
				_sortSelectRoll.Dismiss(false);

			if (_sortVoiceActorRoll != null)
				_sortVoiceActorRoll.Dismiss(false);

			if (_sortGraphicDesignerRoll != null)
				_sortGraphicDesignerRoll.Dismiss(false);

			if (_sortAbilityTypeRoll != null)
				_sortAbilityTypeRoll.Dismiss(false);

			if (_fadeBG != null)
				_fadeBG.SetActive(false);
			_nullSortSelect.collider.enabled = false;

			_updatePanel = false;
		}
		else
		{
			_btnSort.SetActive(true);
			_btnSort.collider.enabled = true;
			_tweenSortButton.Play(true);

			_updatePanel = true;
			SetCardTex();
		}

		// Set here directly because no tween finishes to set it through TweenReceiverCardList.
		_isPanelIn = !hide;
	}

	public bool IsPanelIn()
	{
		return _isPanelIn;
	}

	public void SetTweenEventReceiver(GameObject obj, string funcName)
	{
		_tweenEventReceiver = obj;
		_reciverFuncName = funcName;
	}

	public PartyManager.ListType GetCurrentListType()
	{
		return _listType;
	}

	/// <summary>
	/// Rebuilds the list for a type and party. It reads the stored filter and sort for the type,
	/// fetches the matching cards from PartyManager and updates the filter and sort labels. It then
	/// binds up to 13 pool items to the first cards, removes surplus items, resets the scroll
	/// position and sizes the scroll bar. Call SetCardTex afterwards to compute selection states.
	/// </summary>
	public void CreateCardList(PartyManager.ListType type, int partyIdx)
	{
		_tweenChara.gameObject.SetActive(true);

		// setInfo
		if (type != _listType)
		{
			// Labels and clipping are only rebuilt when the list type actually changes.
			SetListDispItems(type);
			SetClippingType(type);
		}
		_listType = type;
		_curPartyIdx = partyIdx;

		_curSelectNum = 0;
		// Selection counts survive list rebuilds because they are read back from PartyManager
		// rather than reset to zero.
		if (_listType == PartyManager.ListType.Compose_Resource)
		{
			_curSelectNum = _partyManager.GetComposeResourceNum();
		}
		else if (_listType == PartyManager.ListType.Selling)
		{
			_curSelectNum = _partyManager.GetSellingCardNum();
		}

		// The window restarts at the first 13 cards with anchor 0; the anchor moves to the middle
		// only if recycling will be needed.
		_leftMostIdx = 0;
		_rightMostIdx = _itemNum - 1;
		_anchorIdx = 0;

		int sortIdx = 0;
		PartyManager.FilterType filterType = PartyManager.FilterType.None;

		// In the tutorial, or before any list type is set, the saved filter and sort are ignored
		// and filter None with sort index 0 is used.
		if (!SequenceManager.IsTutorial() && _listType != PartyManager.ListType.Max)
		{
			filterType = PartyManager.getCardFilterType(_listType);
			PartyManager.setSortListType(filterType);
			sortIdx = PartyManager.getCardSortIndex(_listType);
		}
		else
		{
			PartyManager.setSortListType(filterType);
		}

		// Each list type has its own PartyManager source; Selling and any other type fall through
		// to the full card collection.
		if (_listType == PartyManager.ListType.Party_Select)
		{
			_cardList = _partyManager.GetPartySelectMember(partyIdx, (PartyManager.SortType)sortIdx, filterType);
		}
		else if (_listType == PartyManager.ListType.Party_Other)
		{
			_cardList = _partyManager.GetOtherMember(partyIdx, (PartyManager.SortType)sortIdx, filterType);
		}
		else if (_listType == PartyManager.ListType.Compose_Base)
		{
			_cardList = _partyManager.GetComposeBaseList((PartyManager.SortType)sortIdx, filterType);
		}
		else if (_listType == PartyManager.ListType.Compose_Resource)
		{
			_cardList = _partyManager.GetComposeCharaList((PartyManager.SortType)sortIdx, filterType);
		}
		else
		{
			_cardList = _partyManager.GetAllCards((PartyManager.SortType)sortIdx, filterType);
		}

		// The filter is clamped only for the label lookup, after the list has already been fetched
		// with the stored filter.
		if ((int)filterType < 0 || (int)filterType >= PartyManager._filterTypeTxt.Length)
		{
			filterType = PartyManager.FilterType.None;
		}
		string filterTxt = PartyManager._filterTypeTxt[(int)filterType];
		filterTxt = filterTxt.Replace("显示", string.Empty);
		_txtFilterType.text = filterTxt;

		// A sort index past the end of the sort text array falls back to the first entry for the
		// label.
		int sortIdxTxt = sortIdx;
		if (sortIdxTxt >= PartyManager.sortTextArray.Length)
		{
			sortIdxTxt = 0;
		}
		string sortTxt = PartyManager.sortTextArray[sortIdxTxt];
		AdjustTxtWidth(sortTxt);
		_txtSortType.text = sortTxt;

		// An empty or null result destroys every pooled item, so the next non-empty list builds
		// its items from scratch.
		if (_cardList == null || _cardList.Count == 0)
		{
			_totalCardNum = 0;
			DestoryAllCardList();
		}
		else
		{
			_totalCardNum = _cardList.Count;
		}

		_resourceManager.UnloadResouces(0, true);

		// 없으면
		if (_totalCardNum == 0)
		{
			// With no cards, the "no cards" info is shown, the scroll bar is hidden and the method
			// returns before any item work.
			_noCardInfo.gameObject.SetActive(true);

			_nullScrollBar.SetActive(false);
			_updateScrollBar = false;

			ResetListPositon();
			return;
		}
		
		_noCardInfo.gameObject.SetActive(false);

		GameObject newItemObj = null;
		CardListItem cardItrm = null;
		// Number of items already pooled before this rebuild. Slots below this count are reused;
		// slots from this count up are instantiated.
		int itemNum = _listItems.Count;

		// scrollBar
		float borderLeft = _scrollBorderLeft.position.x;
		// World x positions of the scroll border markers, passed to every item.
		float borderRight = _scrollBorderRight.position.x;

		// Only min(13, card count) items are bound; for example, 5 cards bind pool slots 0 to 4.
		int useItemCount = _itemNum;
		if (_itemNum > _totalCardNum)
		{
			useItemCount = _totalCardNum;
		}

		// True when the shown party is the main party; the party tags use it.
		bool isOwnCard = (_partyManager.MainPartyIdx == _curPartyIdx);
		bool isSelectList = (_listType == PartyManager.ListType.Party_Select);

		GameObject itemPrefab = _listRootChara.gameObject;
		GameObject listItemPrefab = null;

		// Reuses existing pool items where possible and instantiates the rest under the grid. The
		// item prefab is loaded at most once per rebuild.
		for (int i = 0; i < useItemCount; i++)
		{
			if (i >= itemNum)
			{
				if (listItemPrefab == null)
				{
					listItemPrefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				}

				// New items are named with a three-digit card index, for example CardListItem_007;
				// ReplaceTexture renames recycled items the same way.
				newItemObj = NGUITools.AddChild(itemPrefab, listItemPrefab);
				newItemObj.name = string.Format("CardListItem_{0:D3}", i);
				cardItrm = newItemObj.GetComponent<CardListItem>();
				cardItrm.Initialize(_resourceManager, gameObject, _cardList[i], isSelectList);
				_listItems.Add(cardItrm);
			}
			else
			{
				cardItrm = _listItems[i];
				cardItrm.gameObject.name = string.Format("CardListItem_{0:D3}", i);
				cardItrm.SetCardInfo(_cardList[i], isSelectList);
			}

			// Only the party lists tag members with their slot in the main or sub party; every
			// other list clears the tag with None and -1.
			if (_listType == PartyManager.ListType.Party_Select || _listType == PartyManager.ListType.Party_Other)
			{
				if (_cardList[i]._type == PartyManager.CharacterType.Party)
				{
					cardItrm.SetPartyTag(PartyManager.CharacterType.Party, _partyManager.GetMainPartyIdx(partyIdx, _cardList[i]._cardInfo.idx), isOwnCard);
				}
				else if (_cardList[i]._type == PartyManager.CharacterType.Sub)
				{
					cardItrm.SetPartyTag(PartyManager.CharacterType.Sub, _partyManager.GetSubPartyIdx(partyIdx, _cardList[i]._cardInfo.idx), isOwnCard);
				}
				else
				{
					cardItrm.SetPartyTag(_cardList[i]._type, -1,  isOwnCard);
				}
			}
			else
			{
				cardItrm.SetPartyTag(PartyManager.CharacterType.None, -1, isOwnCard);
			}

			cardItrm.SetLockState(_listType == PartyManager.ListType.Party_Other);

			// In the selling list, the price is flagged red unless the card sells for 0, is locked
			// or sits in any party deck.
			if (_listType == PartyManager.ListType.Selling)
			{
				bool isRed = true;
				if (_cardList[i]._cardInfo.sellPrice == 0 || 
					_cardList[i]._cardInfo.locked )
				{
					isRed = false;
				}
				else if (_partyManager.ExistInAnyPartyDeck(_cardList[i]._cardInfo.idx))
				{
					isRed = false;
				}

				cardItrm.SetItemForSale(true, isRed);
			}
			else
			{
				cardItrm.SetItemForSale(false, false);
			}

			if (_listType == PartyManager.ListType.Party_Select)
			{
				cardItrm.SetSupporterBtn(true, false);
			}
			else
			{
				cardItrm.SetSupporterBtn(false);
			}

			// setState
			if (_listType == PartyManager.ListType.Compose_Base)
			{
				cardItrm.SetExpUpTag(true);
			}
			else
			{
				cardItrm.SetExpUpTag(false);
			}

			// setScrollBorder
			cardItrm.SetScrollBorder(borderLeft, borderRight);
		}

		// deal with leftover textures
		for (int i = (itemNum - 1); i >= _totalCardNum; i--)
		{
			// Removes pooled items beyond the card count from the top down, so removing one does
			// not shift the indices still to be visited. For example, 13 pooled and 5 cards
			// removes slots 12 to 5; with 13 or more cards nothing is removed.
			_listItems[i].gameObject.SetActive(false);
			NGUITools.Destroy(_listItems[i].gameObject);
			_listItems.Remove(_listItems[i]);
		}

		// Spring motion is stopped before the grid is repositioned and the list reset, so the
		// panel does not keep moving afterwards.
		_charaPanel.DisableSpring();
		_listRootChara.Reposition();

		// Recycling needs a middle anchor: (13 - 1) / 2 = 6, so that six items lie on each side.
		if (_totalCardNum > _itemNum)
		{
			_anchorIdx = (_itemNum - 1) / 2;
		}

		ResetListPositon();

		// The bar is shown only for more than 3 cards. With 20 cards, _scrollStep is 760 / 20 = 38
		// and the bar is 38 * 3.8 = 144.4 wide. Scrolling ends at -(20 - 3.8) cell widths, so 3.8
		// cells are counted as the visible span.
		if (_totalCardNum > 3)
		{
			_updateScrollBar = true;
			_scrollStep = _scrollBarSize / (float)_totalCardNum;

			Vector3 scale = _transScrollBar.localScale;
			scale.x = _scrollStep * 3.8f;
			_transScrollBar.localScale = scale;

			_scrollPosMax = -((_listRootChara.cellWidth * (float)_totalCardNum) - (_listRootChara.cellWidth * 3.8f));

			Vector3 nullBarPos = _nullScrollBar.transform.localPosition;
			// The bar sits higher in the selling list, matching that list's narrower clip range.
			if (_listType == PartyManager.ListType.Selling)
			{
				nullBarPos.y = -226.0f;
			}
			else
			{
				nullBarPos.y = -320.0f;
			}
			_nullScrollBar.transform.localPosition = nullBarPos;
		}
		else
		{
			_updateScrollBar = false;
		}

		_nullScrollBar.SetActive(_updateScrollBar);
	}

	/// <summary>
	/// Stops spring motion and moves the draggable panel by the negative of its local position,
	/// which returns it to the origin.
	/// </summary>
	private void ResetListPositon()
	{
		_charaPanel.DisableSpring();
		Vector3 postion = _charaPanel.transform.localPosition;
		postion *= -1;
		_charaPanel.MoveRelative(postion);
	}

	/// <summary>
	/// Scrolls the list so that a card index ends up near the left side. Indices below 3 are
	/// already in view and are ignored. For example, index 5 moves the list left by 3 cell widths
	/// plus 40 units.
	/// </summary>
	public void SetFocus(int index)
	{
		if (index < 3) return;
		float sliceDistance = -(_listRootChara.cellWidth * (index - 2));
		sliceDistance -= 40;
		_charaPanel.MoveRelative(new Vector3(sliceDistance, 0, 0));
	}

	/// <summary>
	/// The index is a pool index, not a card index; it returns null outside the pool.
	/// </summary>
	public GameObject GetCardItem(int index)
	{
		if (index < 0 || index >= _listItems.Count)
		{
			return null;
		}

		return _listItems[index].gameObject;
	}

	public void DisableScrollList(bool disable)
	{
		// Disabling the draggable component stops the player from dragging the list.
		_charaPanel.enabled = !disable;
	}

	/// <summary>
	/// Sets the cost-info visibility, the list tag sprite and the card-count label height for a
	/// list type. Both party lists show the cost info with the label at y 105. Every other type
	/// hides the cost info and puts the label at y 285.
	/// </summary>
	private void SetListDispItems(PartyManager.ListType type)
	{
		switch(type)
		{
			case PartyManager.ListType.Party_Other:
				_nullCostInfo.SetActive(true);
				_listTag.spriteName = "main_gui_logoV_hikae_01";
				Vector3 posO = _nullCardNum.localPosition;
				posO.y = 105.0f;
				_nullCardNum.localPosition = posO;
				break;

			//파티 (도우미 리스트): パーティ (サポーター リスト)
			case PartyManager.ListType.Party_Select:
				_nullCostInfo.SetActive(true);
				// 파티 편성 : パーティ 編成
				_listTag.spriteName = "main_gui_logo_V_sentaku_02";
				Vector3 posS = _nullCardNum.localPosition;
				posS.y = 105.0f;
				_nullCardNum.localPosition = posS;
				break;
			default:
				_nullCostInfo.SetActive(false);
				// 파티 편성 : パーティ 編成
				_listTag.spriteName = "main_gui_logo_V_sentaku_02";
				Vector3 posD = _nullCardNum.localPosition;
				posD.y = 285.0f;
				_nullCardNum.localPosition = posD;
				break;
		}

		// Resizes the sprite to its new image after the sprite name changes.
		_listTag.MakePixelPerfect();
	}

	/// <summary>
	/// Decides one pool item's select state, message, dim flag and switch arrow from the list type
	/// and PartyManager state. Checks run in order and the first match wins. SetCardTex calls it
	/// for every item, and ReplaceTexture calls it for the item it has just rebound.
	/// </summary>
	private void ResetCardstate(int idx)
	{
		switch (_listType)
		{
			case PartyManager.ListType.Party_Select:
				bool isDimmed = false;
				bool isReset = false;
				CardListItem.SwitchArrowType arrowType = CardListItem.SwitchArrowType.None;

				// Party selection compares the tapped card against the change target, the party
				// slot currently being replaced.
				CardInfo cardInfo = _listItems[idx].GetCardInfo();
				CardListItem changeTarget = _partyManager.GetChangeTarget();
				
				CardInfo targetInfo = null;
				int targetCost = 0;
				
				// Without a target, the target cost stays 0, so the cost check adds the card's
				// cost to the current total.
				if (changeTarget != null)
				{
					targetInfo = changeTarget.GetCardInfo();
					targetCost = changeTarget.GetCost();
				}

				// 以前と同じものは押せるよう：以前と同じものは押せるよう
				if (targetInfo != null)
				{
					// Tapping the target card itself offers to detach it. The main party's slot 0
					// gets the leader message with the last argument false instead.
					if (targetInfo.idx == cardInfo.idx)
					{
						if (changeTarget.GetPartyIdx() == 0 && 
							_partyManager.MainPartyIdx == _curPartyIdx)
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.Selecting, Localization.instance.Get("ID_MSG_CANT_DETACH_LEADER"), false);
						}
						else
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.Selecting, Localization.instance.Get("ID_MSG_CANT_DETACH_FROM_PARTY"), true);
						}
						isReset = true;
					}
					else if (targetInfo.ID != cardInfo.ID &&
						_partyManager.IsSameCharacter(targetInfo.ID, cardInfo.ID) == false &&
						_listItems[idx].GetCharaType() == PartyManager.CharacterType.None)
					{
						// A different, unrelated character that is not in any slot is blocked if
						// it is already in this party or if the same character is used as a
						// supporter.
						if (_partyManager.IsExistInParty(_curPartyIdx, cardInfo.ID))
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter);
							isReset = true;
						}
						else if (_partyManager.IsExistSameCharaInSupporter(_curPartyIdx, cardInfo.ID))
						{
							// 이미 설정된
							// 絆
							// 스킬 이
							string msg = "已被设定\n羁绊\n能力";
							_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter, msg);
							isReset = true;
						}
					}
				}
				// 도우미에 같은 캐릭터가 있는 체크
				else if (_partyManager.IsExistSameCharaInSupporter(_curPartyIdx, cardInfo.ID))
				{
					// 이미 설정된
					// 絆
					// 스킬 이
					string msg = "已被设定\n羁绊\n能力";
					// With no target, any card whose character is already a supporter is blocked.
					_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter, msg);
					isReset = true;
				}
				// 그 외
				else if (_partyManager.IsExistInParty(_curPartyIdx, cardInfo.ID))
				{
					// 주인공 변경
					if (changeTarget != null && changeTarget.GetCharaType() == PartyManager.CharacterType.Party)
					{
						// When a main member is being replaced, sub members become selectable with
						// a switch arrow; other duplicates of a party character are marked
						// SameCharacter.
						if (_listItems[idx].GetCharaType() == PartyManager.CharacterType.Sub)
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.None);
							isDimmed = true;
							arrowType = CardListItem.SwitchArrowType.Switch;
						}
						else
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter);
						}
					}
					// サポーター
					else
					{
						if (_listItems[idx].GetCharaType() == PartyManager.CharacterType.Party)
						{
							if (_listItems[idx].GetPartyIdx() == 0 &&
								_partyManager.MainPartyIdx == _curPartyIdx)
							{
								_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter, Localization.instance.Get("ID_MSG_CANT_DETACH_LEADER"), false);
							}
							else
							{
								_listItems[idx].SetSelectState(CardSelectStateInner.None);
								isDimmed = true;
								arrowType = CardListItem.SwitchArrowType.Switch;
							}
						}
						else
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.SameCharacter);
						}
					}

					isReset = true;
				}


				// Cards not settled above: party members stay selectable, encounter-flagged cards
				// need an encounter, non-character cards are invalid, and the rest pass or fail on
				// cost.
				if (isReset == false)
				{
					if (_listItems[idx].GetCharaType() != PartyManager.CharacterType.None)
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.None);
						isDimmed = true;
					}
					else if (cardInfo.flag == CardFlag.Encount)
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.NeedEncount);
					}
					// 메인 캐릭터가 아니다
					else if (cardInfo.type != CardType.Chara)
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard);
					}
					// 코스트
					else
					{
						// The cost check swaps the target out: for example, total 40 - target 10 +
						// card 15 = 45, which is not over a max of 45, so the card stays
						// selectable.
						int cost = _totalCost - targetCost + _listItems[idx].GetCost();
						
						if (cost > _maxCost)
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.CostOver);
						}
						else
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.None);
							isDimmed = true;
						}
					}
				}

				// When replacing the main party's slot 0, every card gets the leader arrow.
				// Otherwise the switch arrow shows when both the target and this card hold party
				// or sub slots.
				if (targetInfo != null)
				{
					if (_curPartyIdx == _partyManager.MainPartyIdx && _partyManager.GetMainPartyIdx(_curPartyIdx, targetInfo.idx) == 0)
					{
						arrowType = CardListItem.SwitchArrowType.Leader;
					}
					else if (
						(_partyManager.GetCharaType(_curPartyIdx, targetInfo.idx) == PartyManager.CharacterType.Party) ||
						(_partyManager.GetCharaType(_curPartyIdx, targetInfo.idx) == PartyManager.CharacterType.Sub) )
					{
						if ((_partyManager.GetCharaType(_curPartyIdx, cardInfo.idx) == PartyManager.CharacterType.Party) ||
							(_partyManager.GetCharaType(_curPartyIdx, cardInfo.idx) == PartyManager.CharacterType.Sub))
						{
							arrowType = CardListItem.SwitchArrowType.Switch;
						}
					}
				}

				// The arrow is applied last, after both the state branch and the arrow branch have
				// had their say.
				_listItems[idx].SetSelectArrow(isDimmed, arrowType);
				break;

			case PartyManager.ListType.Party_Other:
				_listItems[idx].SetSelectState(CardSelectStateInner.None);
				_listItems[idx].SetSelectArrow(false, CardListItem.SwitchArrowType.None);
				// Cards of another party can only be viewed, so they are locked with no state or
				// arrow.
				_listItems[idx].SetLockState(true);
				break;

			case PartyManager.ListType.Compose_Base:
				// Base selection: characters with master_flag 1 and non-character cards cannot be
				// chosen, and the current base offers to detach.
				PartyManager.ComposeType comType = _listItems[idx].GetComposeType();

				CardInfo base_info = _listItems[idx].GetCardInfo();
				// Character master data may be missing, so param is null-checked before
				// master_flag is read.
				charaParameter param = DataManager.chara.get(base_info.ID);

				if (param != null && param.master_flag == 1)
				{
					// ドナーキャラは選択不可
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard);
				}
				else if(base_info.type != CardType.Chara)
				{
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard);
				}
				else if (comType == PartyManager.ComposeType.Base)
				{
					// メインキャラで 合本元になっている。 
					_listItems[idx].SetSelectState(CardSelectStateInner.Selecting, Localization.instance.Get("ID_MSG_DETACH_BASE"), true);
				}
				else{
					_listItems[idx].SetSelectState(CardSelectStateInner.None);
				}
				break;

			case PartyManager.ListType.Compose_Resource:
				// Material selection: party members, supporters, characters with master_flag 2 and
				// locked cards are invalid, in that order. After that comes the detach offer for
				// already chosen materials, and then the type-specific rules below.
				PartyManager.ComposeType comType2 = _listItems[idx].GetComposeType();

				CardInfo res_info = _listItems[idx].GetCardInfo();
				charaParameter param2 = DataManager.chara.get(res_info.ID);

				// The party-deck check comes before the selection check, so a card in a deck shows
				// as invalid even if it was marked as material.
				if(_partyManager.ExistInAnyPartyDeck(_listItems[idx].GetCardInfo().idx))
				{
					// ドナー として 使用不可
					string str = Localization.instance.Get("ID_MSG_CANT_SELECT_PARTYMEMBER");
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);

				}
				else if (_partyManager.ExistInAnySupporterDeck(_listItems[idx].GetCardInfo().idx))
				{
					// ドナー として 使用 不可
					string str = "由于设定了\n羁绊能力\n因此无法选择";
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);

				}
				else if ((param2 != null && param2.master_flag == 2) ||
						 res_info.locked)
				{
					string str = string.Empty;
					if (res_info.locked)
					{
						str = Localization.instance.Get("ID_MSG_ARCANA_LOCKED");
					}
					else
					{
						str = Localization.instance.Get("ID_MSG_CANT_SELECT_ARCANA_2");
					}

					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);
				}
				else if (comType2 == PartyManager.ComposeType.Resource)
				{
					 _listItems[idx].SetSelectState(CardSelectStateInner.Selecting, Localization.instance.Get("ID_MSG_DETACH_FROM_MATERIAL"), true);
				}
				else if(_listItems[idx].GetCardInfo().ID == charaParameter.HERO_CID ||
						_listItems[idx].GetCardInfo().ID == charaParameter.HERO_CID_2 ||
						_listItems[idx].GetCardInfo().ID == charaParameter.FINA_CID)
				{
					// 베이스 카드
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					// The hero and FINA character cards can only be material for a base card with
					// the same ID.
					if (baseCard != null &&
						baseCard.ID == _listItems[idx].GetCardInfo().ID)
					{
						 _listItems[idx].SetSelectState(CardSelectStateInner.None);
					}
					else
					{
						 string str = Localization.instance.Get("ID_MSG_ONLY_SELECT_EXCEED_LIMIT");
						 _listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);
					}
				}
				else if (res_info.type == CardType.CharaLimitBreak)
				{
					// A limit-break card must match the base's rarity and, unless its jobtype is
					// 5, the base's jobtype. The base's limit_break value must also exceed the
					// limit_break level the base card already has.
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					charaParameter baseParam = DataManager.chara.get(baseCard.ID);
					charaLimitBreakParam limitParam = DataManager.chara.getLimitBreak(res_info.ID);
					if (baseCard.rarity != limitParam.rarity ||
						(limitParam.jobtype != 5 && baseParam.jobtype != limitParam.jobtype) ||
						(baseParam.limit_break <= 0 || baseParam.limit_break <= baseCard.limit_break))
					{
						string str = Localization.instance.Get("ID_MSG_CANT_SELECT_ARCANA_2");
						_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);
					}
					else
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.None);
					}
				}

				// 무기 진화 강화
				else if (res_info.type == CardType.WeaponEvolve)
				{
					// A base character with master_flag 4 rejects every weapon-evolve card;
					// otherwise IsUsableWeaponCard decides.
					CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(SeqCompose._baseCharaIdx);
					charaParameter baseParam = DataManager.chara.get(baseCard.ID);
					if (baseParam.master_flag == 4)
					{
						string msg = "准备中的武器\n无法进化";
						_listItems[idx].SetSelectState(CardSelectStateInner.DifferentWeapon, msg);
					}
					else
					{
						bool isUsable = IsUsableWeaponCard(baseCard, res_info);
						if (!isUsable)
						{
							// 強化 할 수 없음
							_listItems[idx].SetSelectState(CardSelectStateInner.DifferentWeapon);
						}
						else
						{
							_listItems[idx].SetSelectState(CardSelectStateInner.None);
						}
					}
				}
				else if (res_info.type == CardType.WeaponSmelt)
				{
					// Only one smelt card may be material. Any smelt card already in the resources
					// makes every other unselected smelt card invalid, because a selected one is
					// caught by the Resource check above.
					PartyManager.MemberData[] resources = _partyManager.GetComposeResources();

					int resourceNum = 0;
					if (resources != null)
					{
						resourceNum = resources.Length;
					}

					// A null resource array counts as zero resources, so the loop is skipped and
					// the card stays selectable.
					bool isSkip = false;
					for (int i = 0; i < resourceNum; i++)
					{
						if (resources[i]._cardInfo.type == CardType.WeaponSmelt)
						{
							isSkip = true;
							break;
						}
					}

					if (isSkip)
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, Localization.instance.Get("ID_MSG_SMELT_MULTI_IMPOSSIBLE"));
					}
					else
					{
						_listItems[idx].SetSelectState(CardSelectStateInner.None);
					}
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectStateInner.None);
				}
				break;

			case PartyManager.ListType.Selling:
				PartyManager.ComposeType sellstatus = _listItems[idx].GetComposeType();
				CardInfo sellcard = _listItems[idx].GetCardInfo();
				// Selling rules: deck members, supporters, cards priced 0 and locked cards are
				// invalid, and cards already chosen for sale offer to detach.
				if(_partyManager.ExistInAnyPartyDeck(_listItems[idx].GetCardInfo().idx))
				{
					string str = Localization.instance.Get("ID_MSG_CANT_SELL_PARTYMEMBER");
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);

				}
				else if (_partyManager.ExistInAnySupporterDeck(_listItems[idx].GetCardInfo().idx))
				{
					string str = "由于设定了\n羁绊能力\n因此无法贩卖";
					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);

				}
				else if (sellcard.sellPrice == 0 || sellcard.locked)
				{
					string str = string.Empty;
					if (sellcard.locked)
					{
						str = Localization.instance.Get("ID_MSG_ARCANA_LOCKED");
					}
					else
					{
						str = Localization.instance.Get("ID_MSG_CANT_SELL_THIS_ARCANA");
					}

					_listItems[idx].SetSelectState(CardSelectStateInner.InvalidCard, str);
				}
				else if (sellstatus == PartyManager.ComposeType.Sell)
				{
					_listItems[idx].SetSelectState(CardSelectStateInner.Selecting, Localization.instance.Get("ID_MSG_DETACH_FROM_SELECT"), true);
				}
				else
				{
					_listItems[idx].SetSelectState(CardSelectStateInner.None);
				}
				break;
		}
	}

	/// <summary>
	/// Checks whether a weapon-evolve card can be used on a base card. It returns false if either
	/// card is null, if the base already holds the evolved weapon, or if the card is limited to
	/// other characters. Otherwise the result depends on the base weapon having the same type as
	/// the evolved weapon and a rank at or above the evolve data's rank_limit.
	/// </summary>
	public bool IsUsableWeaponCard(CardInfo baseCard, CardInfo resourceCard)
	{
		if (baseCard == null || resourceCard == null)
		{
			return false;
		}

		// Evolve data is looked up by the material card's ID.
		weaponEvolve weaponEvolveData = DataManager.weapon.getEvolve(resourceCard.ID);
		if (baseCard.weaponid == weaponEvolveData.evol_dst)
		{
			return false;
		}

		// 사용할 수 있는 캐릭터 확인
		if (weaponEvolveData.usable != null &&
			weaponEvolveData.usable.Length > 0)
		{
			// Entries of 0 or less are skipped. A match sets isUsable, and a positive non-matching
			// entry seen first sets isChara. For example, usable {0, 101, 102} with base ID 102
			// skips 0, sets isChara at 101 and then matches 102, so the check passes.
			bool isUsable = false;
			bool isChara = false;
			for (int i = 0; i < weaponEvolveData.usable.Length; i++)
			{
				if (weaponEvolveData.usable[i] <= 0) continue;

				if (weaponEvolveData.usable[i] == baseCard.ID)
				{
					isUsable = true;
					break;
				}

				isChara = true;
			}

			// 캐릭터 제약이 있는데 사용할 수 없는 캐릭터 라면 
			if (isChara && isUsable == false)
			{
				// The character restriction applies only when some positive ID was listed and none
				// matched the base.
				return false;
			}
		}

		// 무기 타입 체크
		weaponParameter baseWeapon = DataManager.weapon.get(baseCard.weaponid);
		// The base's current weapon is compared with the evolution's destination weapon.
		weaponParameter evoWeapon = DataManager.weapon.get(weaponEvolveData.evol_dst);

		if (baseWeapon.type == evoWeapon.type &&
			baseWeapon.rank >= weaponEvolveData.rank_limit)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Opens the detail view through the sequence object. Party lists send the member data and
	/// other lists send the card info, and a null value sends nothing. It does nothing while the
	/// panel is not updating.
	/// </summary>
	public void OnButtonSelect(CardListItem listItem)
	{
		if (_updatePanel == false) return;

		if (_listType == PartyManager.ListType.Party_Select ||
			_listType == PartyManager.ListType.Party_Other)
		{
			PartyManager.MemberData memberData = listItem.GetMemberData();
			if (memberData != null)
			{
				_resourceManager.UnloadResouces(0, true);
				_seqObj.SendMessage("ShowCardInfo", memberData);
			}
		}
		else
		{
			CardInfo card = listItem.GetCardInfo();
			if (card != null)
			{
				_resourceManager.UnloadResouces(0, true);
				_seqObj.SendMessage("ShowCardInfo", card);
			}
		}
	}

	/// <summary>
	/// Applies a tap according to the list type and the item's current state. It changes
	/// PartyManager selections, updates _curSelectNum and tells the sequence object. Taps are
	/// ignored while _updatePanel is false.
	/// </summary>
	public void OnCardTap(CardListItem listItem)
	{
		if (_updatePanel == false) return;

		switch (_listType)
		{
			case	PartyManager.ListType.Party_Select:
				// Party selection: a Selecting item is removed from its slot unless it is the main
				// party's slot 0, and a None item is put into the party. Only a successful change
				// returns to the other list and plays the confirm sound.
				CardSelectState.SelectState selectState =  listItem.GetSelectState();

				bool isSetChara = false;
				if (selectState == CardSelectStateInner.Selecting)
				{
					if (_curPartyIdx == _partyManager.MainPartyIdx && listItem.GetPartyIdx() == 0)
					{
						// do nothing.
					}
					else
					{
						isSetChara = _partyManager.RemoveFromParty(_curPartyIdx);
					}
				}
				else if (selectState == CardSelectStateInner.None)
				{
					isSetChara = _partyManager.ChangeTypeParty(_curPartyIdx, listItem);

				}

				if (isSetChara)
				{
					_seqObj.SendMessage("SwitchList", false);
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
				}
				break;

			case	PartyManager.ListType.Compose_Base:
				CardSelectState.SelectState baseState =  listItem.GetSelectState();

				// Invalid base cards ignore taps; Selecting toggles the base off and any other
				// state makes the card the new base.
				if (baseState == CardSelectStateInner.InvalidCard) break;

				if (baseState == CardSelectStateInner.Selecting)
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					CardInfo baseNewBase = listItem.GetCardInfo();
					_partyManager.ChangeTypeCompose(baseNewBase, PartyManager.ComposeType.None);

					_seqObj.SendMessage("DeSelectBaseItem");
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					CardInfo baseNewBase	= listItem.GetCardInfo();
					_partyManager.ChangeTypeCompose(baseNewBase, PartyManager.ComposeType.Base);

					_seqObj.SendMessage("SetBaseCharacter", baseNewBase);
				}
				break;

			case	PartyManager.ListType.Compose_Resource:
				CardSelectState.SelectState resourceState =  listItem.GetSelectState();

				// Material selection toggles between Selecting and None and keeps _curSelectNum
				// and PartyManager in step. New picks are refused once _curSelectNum reaches the
				// compose limit.
				if (resourceState == CardSelectStateInner.InvalidCard) break;

				if (resourceState == CardSelectStateInner.Selecting)
				{
					// 選択解除
					listItem.SetSelectState(CardSelectState.SelectState.None);
					_curSelectNum--;
					_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

					// 무기 진화 소재 재료는 단일선택이므로
					// 다른 것도 초기화.
					if (listItem.GetCardInfo().type == CardType.WeaponSmelt)
					{
						// Deselecting a smelt card returns every other smelt item in the pool to
						// None, which reverses the block set on selection.
						for (int i = 0; i < _listItems.Count; i++)
						{
							CardListItem itm = _listItems[i];

							if (itm.GetCardInfo().type == CardType.WeaponSmelt &&
								itm != listItem)
							{
								itm.SetSelectState(CardSelectState.SelectState.None);
							}
						}
					}
				}
				else if (_curSelectNum < SeqCompose._maxComposeResourceNum &&
					resourceState == CardSelectStateInner.None)
				{
					// 選択
					listItem.SetSelectState(CardSelectState.SelectState.Selecting, Localization.instance.Get("ID_MSG_DETACH_FROM_SELECT"), true);
					// Selecting a smelt card marks every other smelt item in the pool invalid, so
					// only one can be chosen.
					_curSelectNum++;
					_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Resource);
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					// 무기 진화 소재 재료는 단일선택이므로
					// 다른 것은 선택 불가로 한다.
					if (listItem.GetCardInfo().type == CardType.WeaponSmelt)
					{
						for (int i = 0; i < _listItems.Count; i++)
						{
							CardListItem itm = _listItems[i];

							if (itm.GetCardInfo().type == CardType.WeaponSmelt &&
								itm != listItem)
							{
								itm.SetSelectState(CardSelectState.SelectState.InvalidCard, "복수 선택이\n불가능한\n카드입니다");
							}
						}
					}
				}
				break;

			case	PartyManager.ListType.Selling:
				CardSelectState.SelectState sellingState =  listItem.GetSelectState();

				// Selling has no selection limit here. sellingState is read once before the
				// branches, so a deselect does not fall into the select branch that follows.
				if (sellingState == CardSelectStateInner.InvalidCard) break;

				if (sellingState == CardSelectStateInner.Selecting)
				{
					// 選択解除
					listItem.SetSelectState(CardSelectState.SelectState.None);
					_curSelectNum--;
					_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.None);

					_seqObj.SendMessage("DeSelectSellingCard", listItem);
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
				if (sellingState == CardSelectStateInner.None)
				{
					// 選択
					listItem.SetSelectState(CardSelectState.SelectState.Selecting, Localization.instance.Get("ID_MSG_DETACH_FROM_SELECT"), true);
					_curSelectNum++;
					_partyManager.ChangeTypeCompose(listItem.GetCardInfo(), PartyManager.ComposeType.Sell);

					_seqObj.SendMessage("SelectSellingCard", listItem);
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}
				break;
		}
	}

	public int GetSelectedCardNum()
	{
		return _curSelectNum;
	}

	/// <summary>
	/// Refreshes every pooled item and recalculates its selection state through ResetCardstate.
	/// Call it after CreateCardList and after any PartyManager change that can affect
	/// selectability.
	/// </summary>
	public void SetCardTex()
	{
		for (int i = 0; i < _listItems.Count; i++)
		{
			_listItems[i].EnableItem();
			ResetCardstate(i);

			if (_listType == PartyManager.ListType.Party_Select)
			{
				_listItems[i].SetSupporterBtn(true, false);
			}
			else
			{
				_listItems[i].SetSupporterBtn(false);
			}
		}
	}

	/// <summary>
	/// Reports whether the sort list is open, using the sort-select collider that BringSortList
	/// enables and the dismiss paths disable.
	/// </summary>
	public bool IsSortListIn()
	{
		return _nullSortSelect.collider.enabled;
	}

	/// <summary>
	/// Destroys every pooled item and empties the pool, so CreateCardList will instantiate items
	/// again.
	/// </summary>
	void DestoryAllCardList()
	{
		foreach (CardListItem value in _listItems)
		{
			value.gameObject.SetActive(false);
			NGUITools.Destroy(value.gameObject);
		}

		_listItems.Clear();
	}

	/// <summary>
	/// Opens the filter and sort drum rolls while the sort button is active. The first call builds
	/// them from a prefab and fills them. Later calls only bring them in at the stored filter and
	/// sort index. One sort roll is shown, chosen by the filter's sort list type.
	/// </summary>
	void BringSortList()
	{
		if (_btnSort.collider.enabled == false) return;

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// inner pos
		if (_sortSelectRoll == null)
		{
			// The prefab holds five drum roots and a fade background, found by name; the rolls are
			// cached so later calls reuse them.
			GameObject obj = NGUITools.AddChild(_nullSortSelect, Resources.Load("2D/Prefab/Party/Panel_DrumRoll_double") as GameObject);
			obj.name = "Panel_DrumRoll_double";

			Transform sortFilter = obj.transform.FindChild("DrumRoot01");
			_filterSelectRoll = sortFilter.GetComponent<DrumRoll>();

			Transform sortSelect = obj.transform.FindChild("DrumRoot02");
			_sortSelectRoll = sortSelect.GetComponent<DrumRoll>();

			Transform sortVoiceActor = obj.transform.FindChild("DrumRoot03");
			_sortVoiceActorRoll = sortVoiceActor.GetComponent<DrumRoll>();

			Transform sortGraphicDesigner = obj.transform.FindChild("DrumRoot04");
			_sortGraphicDesignerRoll = sortGraphicDesigner.GetComponent<DrumRoll>();

			Transform sortAbilityType = obj.transform.FindChild("DrumRoot05");
			_sortAbilityTypeRoll = sortAbilityType.GetComponent<DrumRoll>();

			_fadeBG = obj.transform.FindChild("Panel_FadeBG").gameObject;

			List<string> filterItems = new List<string>(29);
			List<string> sortItems = new List<string>(14);

			string prefabShortPath = "2D/Prefab/Party/DrumRollItem_Short";

			// Fixed counts of 29 filter and 14 sort entries are copied, so the text arrays must
			// hold at least that many entries or indexing throws.
			for (int i = 0; i < 29; i++)
			{
				filterItems.Add(PartyManager._filterTypeTxt[i]);
			}

			PartyManager.FilterType filterType = PartyManager._cardFilterType[(int)_listType];
			// Picking a filter calls this component's SelectFilter by name; the sort rolls call
			// SelectSort the same way.
			_filterSelectRoll.Initialize(filterItems, (int)filterType, gameObject, "SelectFilter", prefabShortPath);
			// When the filter roll settles on a filter that belongs to a different sort list type,
			// the old type's roll is dismissed and the new type's roll is brought in at the stored
			// sort index.
			_filterSelectRoll.changeIndexCallback = ((DrumRoll roll, DrumRollItem now_item) => {

				int now_idx = now_item.GetIndex();

				PartyManager.eSortListType now_type = PartyManager.getSortListType((PartyManager.FilterType)now_idx);

				PartyManager.eSortListType old_type = PartyManager.sortListType;
				// Moving between filters of the same sort list type leaves the visible sort roll
				// alone.
				if(old_type != now_type){
					PartyManager.setSortListType((PartyManager.FilterType)now_idx);

					switch(old_type){
					default:
					case PartyManager.eSortListType.kNormal:
						_sortSelectRoll.Dismiss(false);
						break;
					case PartyManager.eSortListType.kVoiceActor:
						_sortVoiceActorRoll.Dismiss(false);
						break;
					case PartyManager.eSortListType.kGraphicDesigner:
						_sortGraphicDesignerRoll.Dismiss(false);
						break;
					}

					switch(now_type){
					case PartyManager.eSortListType.kNormal:
					default:
						int sortIdxNormal = PartyManager.getCardSortIndex(_listType);
						_sortSelectRoll.BringIn(sortIdxNormal);
						break;
					case PartyManager.eSortListType.kVoiceActor:
						int sortIdxVoiceActor = PartyManager.getCardSortIndex(_listType);
						_sortVoiceActorRoll.BringIn(sortIdxVoiceActor);
						break;
					case PartyManager.eSortListType.kGraphicDesigner:
						int sortIdxGraphicDesigner = PartyManager.getCardSortIndex(_listType);
						_sortGraphicDesignerRoll.BringIn(sortIdxGraphicDesigner);
						break;
					}
				}
			});

			for (int i = 0; i < 14; i++)
			{
				sortItems.Add(PartyManager._sortTypeTxt[i]);
			}

			// Each sort roll starts at the index saved for its own sort list type and this list
			// type.
			int sortNormalIdx = PartyManager.getCardSortIndex(PartyManager.eSortListType.kNormal, _listType);
			_sortSelectRoll.Initialize(sortItems, sortNormalIdx, gameObject, "SelectSort", prefabShortPath);


			string[] sortVoiceActorArr = PartyManager.sortVoiceActorList;
			List<string> sortVoiceActorItems = new List<string>(sortVoiceActorArr.Length);

			for (int i = 0; i < sortVoiceActorArr.Length; i++)
			{
				sortVoiceActorItems.Add(sortVoiceActorArr[i]);
			}

			int sortVoiceActorIdx = PartyManager.getCardSortIndex(PartyManager.eSortListType.kVoiceActor, _listType);
			_sortVoiceActorRoll.Initialize(sortVoiceActorItems, sortVoiceActorIdx, gameObject, "SelectSort", prefabShortPath);



			string[] sortGraphicDesignerArr = PartyManager.sortGraphicDesignerList;
			List<string> sortGraphicDesignerItems = new List<string>(sortGraphicDesignerArr.Length);

			for (int i = 0; i < sortGraphicDesignerArr.Length; i++)
			{
				sortGraphicDesignerItems.Add(sortGraphicDesignerArr[i]);
			}

			int sortGraphicDesignerIdx = PartyManager.getCardSortIndex(PartyManager.eSortListType.kGraphicDesigner, _listType);
			_sortGraphicDesignerRoll.Initialize(sortGraphicDesignerItems, sortGraphicDesignerIdx, gameObject, "SelectSort", prefabShortPath);

			// On first creation only the roll matching the current filter is active; the
			// ability-type roll stays inactive in every case.
			PartyManager.eSortListType sortListType = PartyManager.getSortListType(filterType);
			PartyManager.setSortListType(filterType);
			switch(sortListType)
			{
			case PartyManager.eSortListType.kNormal:
			default:
				_sortSelectRoll.gameObject.SetActive(true);
				_sortVoiceActorRoll.gameObject.SetActive(false);
				_sortGraphicDesignerRoll.gameObject.SetActive(false);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				break;
			case PartyManager.eSortListType.kVoiceActor:
				_sortSelectRoll.gameObject.SetActive(false);
				_sortVoiceActorRoll.gameObject.SetActive(true);
				_sortGraphicDesignerRoll.gameObject.SetActive(false);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				break;
			case PartyManager.eSortListType.kGraphicDesigner:
				_sortSelectRoll.gameObject.SetActive(false);
				_sortVoiceActorRoll.gameObject.SetActive(false);
				_sortGraphicDesignerRoll.gameObject.SetActive(true);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				break;
			}
		}
		// init
		else
		{
			// Later openings reuse the rolls, re-activating the matching sort roll and bringing it
			// in at the saved index.
			PartyManager.FilterType filterType = PartyManager._cardFilterType[(int)_listType];
			_filterSelectRoll.BringIn((int)filterType);
			PartyManager.setSortListType(filterType);

			PartyManager.eSortListType sortListType = PartyManager.getSortListType(filterType);

			switch(sortListType)
			{
			case PartyManager.eSortListType.kNormal:
			default:
				_sortSelectRoll.gameObject.SetActive(true);
				_sortVoiceActorRoll.gameObject.SetActive(false);
				_sortGraphicDesignerRoll.gameObject.SetActive(false);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				int sortListIdxNormal = PartyManager.getCardSortIndex(_listType);
				_sortSelectRoll.BringIn(sortListIdxNormal);
				break;
			case PartyManager.eSortListType.kVoiceActor:
				_sortSelectRoll.gameObject.SetActive(false);
				_sortVoiceActorRoll.gameObject.SetActive(true);
				_sortGraphicDesignerRoll.gameObject.SetActive(false);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				int sortListIdxVoiceActor = PartyManager.getCardSortIndex(_listType);
				_sortVoiceActorRoll.BringIn(sortListIdxVoiceActor);
				break;
			case PartyManager.eSortListType.kGraphicDesigner:
				_sortSelectRoll.gameObject.SetActive(false);
				_sortVoiceActorRoll.gameObject.SetActive(false);
				_sortGraphicDesignerRoll.gameObject.SetActive(true);
				_sortAbilityTypeRoll.gameObject.SetActive(false);
				int sortListIdxGraphicDesigner = PartyManager.getCardSortIndex(_listType);
				_sortGraphicDesignerRoll.BringIn(sortListIdxGraphicDesigner);
				break;
			}
		}

		// The fade background and collider are enabled last; IsSortListIn reads the collider.
		_fadeBG.SetActive(true);
		_nullSortSelect.collider.enabled = true;
	}

	/// <summary>
	/// Handles a filter choice from the filter roll. It reads the current sort from whichever sort
	/// roll matches the active sort list type. If the filter or sort changed, both are saved for
	/// this list type and the list is rebuilt and refreshed. The sort panel closes either way.
	/// </summary>
	void SelectFilter(DrumRollItem selectedItem)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int changedValue = (int)selectedItem.GetIndex();

		PartyManager.FilterType lastFilter = PartyManager._cardFilterType[(int)_listType];
		PartyManager.FilterType filter = (PartyManager.FilterType)changedValue;

		int lastSort = PartyManager.getCardSortIndex(_listType);
		PartyManager.eSortListType sortListType = PartyManager.sortListType;

		// Any sort list type not listed below falls back to the normal sort roll.
		DrumRoll sortRoll = null;
		switch(sortListType)
		{
		case PartyManager.eSortListType.kNormal:
		default:
			sortRoll = _sortSelectRoll;
			break;
		case PartyManager.eSortListType.kVoiceActor:
			sortRoll = _sortVoiceActorRoll;
			break;
		case PartyManager.eSortListType.kGraphicDesigner:
			sortRoll = _sortGraphicDesignerRoll;
			break;
		}

		int sortIdx = sortRoll.GetSnappedItem().GetIndex();

		// Nothing is rebuilt when both values match what is already saved, which avoids a needless
		// list rebuild.
		if (lastFilter != filter || lastSort != sortIdx)
		{
 			// 컬렉션 리스트 정렬 기준 설정
			PartyManager.setSortListType(filter);
			PartyManager.setCardFilterIndex(_listType, (int)changedValue);
			PartyManager.setCardSortIndex(_listType, sortIdx);

			// The rebuild resets the scroll position and window, and SetCardTex then recalculates
			// the states.
			CreateCardList(_listType, _curPartyIdx);
			SetCardTex();

			string filterTxt = selectedItem.GetText();
			filterTxt = filterTxt.Replace("显示", string.Empty);
			_txtFilterType.text = filterTxt;

			string[] arr = PartyManager.sortTextArray;
			if (sortIdx < 0 || sortIdx >= arr.Length)
			{
				sortIdx = 0;
			}
			string sortTxt = arr[sortIdx];
			AdjustTxtWidth(sortTxt);
			_txtSortType.text = sortTxt;
		}

		DismissSortPanel();
	}

	/// <summary>
	/// Handles a sort choice, the mirror of SelectFilter. The filter is read from the filter roll's
	/// snapped item, and the list is rebuilt only when the sort or filter changed.
	/// </summary>
	void SelectSort(DrumRollItem selectedItem)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int lastSort = PartyManager.getCardSortIndex(_listType);
		int changedValue = selectedItem.GetIndex();

		PartyManager.FilterType lastFilter = PartyManager._cardFilterType[(int)_listType];
		PartyManager.FilterType filter = (PartyManager.FilterType)_filterSelectRoll.GetSnappedItem().GetIndex();

		if (lastSort != changedValue || lastFilter != filter)
		{
			// A snapped filter index outside the filter text array is treated as None before it is
			// saved or used for the label.
			if ((int)filter < 0 || (int)filter >= PartyManager._filterTypeTxt.Length)
			{
				filter = PartyManager.FilterType.None;
			}
 			// 컬렉션 리스트 정렬 기준 설정
			PartyManager.setSortListType(filter);
			PartyManager.setCardFilterIndex(_listType, (int)filter);
			PartyManager.setCardSortIndex(_listType, changedValue);

			CreateCardList(_listType, _curPartyIdx);
			SetCardTex();

			string filterTxt = PartyManager._filterTypeTxt[(int)filter];
			filterTxt = filterTxt.Replace("显示", string.Empty);
			_txtFilterType.text = filterTxt;

			string sortTxt = selectedItem.GetText();
			AdjustTxtWidth(sortTxt);
			_txtSortType.text = sortTxt;
		}

		DismissSortPanel();
	}

	/// <summary>
	/// Closes every roll and the fade background and clears the sort-open flag. The rolls must
	/// already exist, so this is only valid after BringSortList has run once.
	/// </summary>
	public void DismissSortPanel()
	{
		_filterSelectRoll.Dismiss(false);
		_sortSelectRoll.Dismiss(false);
		_sortVoiceActorRoll.Dismiss(false);
		_sortGraphicDesignerRoll.Dismiss(false);
		_sortAbilityTypeRoll.Dismiss(false);
		_fadeBG.SetActive(false);
		_nullSortSelect.collider.enabled = false;
	}

	/// <summary>
	/// Moves one pool item from the end that scrolled out of view to the other end and binds it to
	/// the card that is now entering. Update has already shifted _leftMostIdx and _rightMostIdx, so
	/// the card index is read from them.
	/// </summary>
	void ReplaceTexture(int direction)
	{
		_resourceManager.UnloadResouces(30, false);

		int itemCount = 0;
		int nextIdx = 0;
		int renewCardIdx = 0;

		// With 13 items, neighbor is 6, the distance from the anchor to either end of the pool.
		int neighbor = (_itemNum - 1) / 2; 

		CardListItem coveredItem = null;

		// Forward: the leftmost pool item, (13 + anchor - 6) % 13, is placed one cell to the right
		// of the rightmost, (anchor + 6) % 13, and the anchor advances. For example, anchor 6
		// reuses slot 0, places it after slot 12 and moves the anchor to 7.
		if (direction > 0)
		{
			// 재사용할 카드의 index
			itemCount = (_itemNum + (_anchorIdx - neighbor)) % _itemNum;
			nextIdx = _rightMostIdx;

			// 재사용할 아이템. 
			coveredItem = _listItems[itemCount];

			// 다음 index의 아이템을 기준으로 옆에 원상復帰시킨다 
			int nextItemIdx = (_anchorIdx + neighbor) % _itemNum;
			float localX = _listItems[nextItemIdx].GetLocalPositionX();
			localX += _listRootChara.cellWidth;
			coveredItem.SetLocalPositionX(localX);

			// anchor도 리셋시킨다~
			_anchorIdx = (_anchorIdx + 1) % _itemNum;
		}
		else
		{
			// 재사용 index
			itemCount = (_anchorIdx + neighbor) % _itemNum;
			// Backward: the rightmost item, (anchor + 6) % 13, is placed one cell left of the
			// leftmost and the anchor steps back. For example, anchor 7 reuses slot 0, places it
			// before slot 1 and returns the anchor to 6.
			nextIdx = _leftMostIdx;
			coveredItem = _listItems[itemCount];

			// 다음 index의 아이템을 기준으로 원상復帰시킨다 
			int nextItemIdx = (_itemNum + (_anchorIdx - neighbor)) % _itemNum;
			float localX = _listItems[nextItemIdx].GetLocalPositionX();
			localX -= _listRootChara.cellWidth;
			coveredItem.SetLocalPositionX(localX);

			// anchor도 리셋시킨다~
			_anchorIdx = (_itemNum + (_anchorIdx - 1)) % _itemNum;
		}

		// idx 도 바꾸고

		bool isSelectList = (_listType == PartyManager.ListType.Party_Select);

		// The new name carries the card index, which no longer matches the pool slot.
		coveredItem.gameObject.name = string.Format("CardListItem_{0:D3}", nextIdx);
		coveredItem.SetCardInfo(_cardList[nextIdx], isSelectList);
		if (_listType == PartyManager.ListType.Party_Other ||
			_listType == PartyManager.ListType.Party_Select)
		{
			bool isOwnCard = (_partyManager.MainPartyIdx == _curPartyIdx);

			if (_cardList[nextIdx]._type == PartyManager.CharacterType.Party)
			{
				coveredItem.SetPartyTag(PartyManager.CharacterType.Party, _partyManager.GetMainPartyIdx(_curPartyIdx, _cardList[nextIdx]._cardInfo.idx), isOwnCard);
			}
			else if (_cardList[nextIdx]._type == PartyManager.CharacterType.Sub)
			{
				coveredItem.SetPartyTag(PartyManager.CharacterType.Sub, _partyManager.GetSubPartyIdx(_curPartyIdx, _cardList[nextIdx]._cardInfo.idx), isOwnCard);
			}
			else
			{
				coveredItem.SetPartyTag(_cardList[nextIdx]._type, -1, isOwnCard);
			}
		}
		else
		{
			// Outside the party lists, only a card in slot 0 of the main party gets a party tag
			// here.
			if (_cardList[nextIdx]._type == PartyManager.CharacterType.Party)
			{
				int tmpIdx = _partyManager.GetMainPartyIdx(_curPartyIdx, _cardList[nextIdx]._cardInfo.idx);
				if (tmpIdx == 0)
				{
					coveredItem.SetPartyTag(PartyManager.CharacterType.Party, 0, true);
				}
			}
		}

		coveredItem.SetLockState(_listType == PartyManager.ListType.Party_Other);

		// Uses the same red-price rule as CreateCardList, applied through SetSellPrice.
		if (_listType == PartyManager.ListType.Selling)
		{
			bool isRed = true;
			if (coveredItem.GetSellPrice() == 0 || 
				coveredItem.GetCardInfo().locked )
			{
				isRed = false;
			}
			else if (_partyManager.ExistInAnyPartyDeck(coveredItem.GetCardInfo().idx))
			{
				isRed = false;
			}

			coveredItem.SetSellPrice(isRed);
		}

		if (_listType == PartyManager.ListType.Party_Select)
		{
			coveredItem.SetSupporterBtn(true, false);
		}
		else
		{
			coveredItem.SetSupporterBtn(false);
		}

		// setState
		if (_listType == PartyManager.ListType.Compose_Base)
		{
			coveredItem.SetExpUpTag(true);
		}
		else
		{
			coveredItem.SetExpUpTag(false);
		}

		coveredItem.SetCardTex(true);

		// The item's state is recalculated by its pool index, since ResetCardstate reads
		// _listItems.
		ResetCardstate(itemCount);
	}

	/// <summary>
	/// Positions and sizes the scroll bar from the list's x position, in three ranges. Near the
	/// start it is pinned left and shrinks as the list overshoots. Past the end it is pinned right
	/// and shrinks with the overshoot. In between it moves one step per scrolled cell at full
	/// width. Its width is never less than 16.
	/// </summary>
	private void UpdateScrollBar()
	{
		float xPos = _panelTrans.localPosition.x;

		Vector3 barPos = _transScrollBar.localPosition;
		Vector3 barScale = _transScrollBar.localScale;

		// Over-scrolled at the start. For example, with step 38 and xPos 76, the width is (1 - 76
		// / 760) * 144.4 = 129.96.
		if (xPos >= -10.0f)
		{
			barPos.x = 0.0f;

			float ratio = (1.0f - (xPos / _scrollBarSize));

			ratio *= _scrollStep * 3.8f;

			if (ratio < 16.0f)
			{
				ratio = 16.0f;
			}

			barScale.x = ratio;
			_transScrollBar.localScale = barScale;
		}
		else if (xPos <= _scrollPosMax)
		{
			// Over-scrolled past the end: the width shrinks with the distance beyond
			// _scrollPosMax, and the bar's right edge is kept at 760.
			float ratio = 1.0f - (Mathf.Abs(xPos - _scrollPosMax) / _scrollBarSize);

			ratio *= _scrollStep * 3.8f;
			if (ratio < 16.0f)
			{
				ratio = 16.0f;
			}

			barScale.x = ratio;
			_transScrollBar.localScale = barScale;

			barPos.x = (_scrollBarSize - barScale.x);
		}
		else
		{
			// Normal range: the bar moves one step per cell scrolled. For example, 5 cells
			// scrolled with step 38 puts it at x 190.
			barPos.x = (-xPos / _listRootChara.cellWidth) * _scrollStep;

			float ratio = _scrollStep * 3.8f;

			if (ratio < 16.0f)
			{
				ratio = 16.0f;
			}

			barScale.x = ratio;
			_transScrollBar.localScale = barScale;
		}

		_transScrollBar.localPosition = barPos;
	}

	/// <summary>
	/// Squeezes the sort label horizontally when the text is too long, keeping the y scale. For
	/// example, a y scale of 24 and a printed width of 10 give 240. Against a lineWidth of 180,
	/// this sets the x scale to 24 * 0.75 = 18; text that fits keeps a square scale.
	/// </summary>
	private void AdjustTxtWidth(string txt)
	{
		// width 초기화
		Vector3 scale = _txtSortType.transform.localScale;

		Vector2 size = _txtSortType.font.CalculatePrintedSize(txt, true, UIFont.SymbolStyle.None);

		float width = scale.y * size.x;
		if (width > _txtSortType.lineWidth)
		{
			scale.x = scale.y * (_txtSortType.lineWidth / width);
		}
		else
		{
			scale.x = scale.y;
		}

		_txtSortType.transform.localScale = scale;
	}

	/// <summary>
	/// Runs when the list tween has finished in either direction. It first notifies the registered
	/// receiver. Forward marks the panel as in. Reverse deactivates the list and moves the
	/// card-count label back to 285 when the cost info is hidden, undoing BringIn's 195.
	/// </summary>
	private void TweenReceiverCardList()
	{
		if (_tweenEventReceiver != null)
		{
			_tweenEventReceiver.SendMessage(_reciverFuncName, SendMessageOptions.DontRequireReceiver);
		}

		// The list collider is turned off once the tween has finished, in either direction.
		_tweenChara.collider.enabled = false;
		if (_tweenChara.direction == AnimationOrTween.Direction.Forward)
		{
			_isPanelIn = true;
		}
		else
		{
			_tweenChara.gameObject.SetActive(false);

			_isPanelIn = false;

			if (_nullCostInfo.activeSelf == false)
			{
				// 원래 위치로 시킨다
				Vector3 pos = _nullCardNum.localPosition;
				pos.y = 285.0f;
				_nullCardNum.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// After the sort button tweens out, the button is deactivated and the sort-open collider
	/// cleared; a forward finish changes nothing.
	/// </summary>
	private void TweenReceiverSortBtn()
	{
		if (_tweenSortButton.direction != AnimationOrTween.Direction.Forward)
		{
			_btnSort.SetActive(false);
			_nullSortSelect.collider.enabled = false;
		}
	}
}
