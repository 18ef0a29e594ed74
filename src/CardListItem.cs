using System.Collections;
using UnityEngine;

// One card of a card list (prefab "2D/Prefab/Party/CardListItem"), also a slot of the party list and the base
// member of the supporter screen. A tap on the card sends the owner "OnCardTap" (the base member: "OnSupporterSelect"),
// the info button "OnButtonSelect", the supporter button "OnSupporterBtn", each with this item.
public class CardListItem : MonoBehaviour
{
	// The arrow shown over a card that can take the place of the chosen member.
	public enum SwitchArrowType
	{
		None,
		Switch,		// trades places with the member
		Leader,		// becomes the leader
	}

	public UITexture _cardTex;
	public UILabel _txtName;
	public UILabel _txtLv;
	public UILabel _txtCost;
	public UILabel _txtPartyTag;
	public UILabel _txtSellPrice;
	public UISprite _selectArrow;
	public GameObject _nullSelectState;
	public GameObject _expUpTag;
	public GameObject _lockIcon;
	public UIButton _btnLock;
	public UIButton _btnInfo;
	public UIButton _btnSupporter;
	public UILabel _txtSupporter;

	static readonly Color _colorDisabled = new Color(0.392f, 0.392f, 0.392f, 1f);

	PartyManager.MemberData _memberData;
	PartyManager.CharacterType _charaType = PartyManager.CharacterType.None;
	int _partyIdx = -1;
	int _cost;
	bool _isSupporterBase;
	CardSelectState _selectState;
	CardResourceManager _resourceManager;
	GameObject _target;
	string _texName = string.Empty;
	float _scrollBorderLeft, _scrollBorderRight;

	void Awake()
	{
		UIEventListener.Get(_btnInfo.gameObject).onClick += go => Send("OnButtonSelect");
		UIEventListener.Get(_btnSupporter.gameObject).onClick += go => Send("OnSupporterBtn");
		UIEventListener.Get(_btnLock.gameObject).onClick += go => ToggleLock();
	}

	void OnDestroy()
	{
		StopCoroutine("SetTexture");
	}

	public void Initialize(CardResourceManager manager, GameObject target, PartyManager.MemberData data, bool isSelectList)
	{
		_resourceManager = manager;
		_target = target;
		_isSupporterBase = false;
		SetCardInfo(data, isSelectList);
	}

	// Shows the member (null: an empty slot); in a list for choosing a party member the cost is shown.
	public void SetCardInfo(PartyManager.MemberData data, bool isSelectList)
	{
		_memberData = data;
		_charaType = data == null ? PartyManager.CharacterType.None : data._type;
		_partyIdx = -1;
		CardInfo card = GetCardInfo();
		charaParameter param = card != null && card.type == CardType.Chara ? DataManager.chara.get(card.ID) : null;
		_cost = param != null ? param.cost : 0;
		_txtName.text = data != null ? data._cardName : string.Empty;
		_txtLv.text = card != null ? "Lv." + card.LevelPerMaxText() : string.Empty;
		_txtCost.gameObject.SetActive(isSelectList && param != null);
		_txtCost.text = "COST " + _cost;
		_txtPartyTag.gameObject.SetActive(false);
		_selectArrow.gameObject.SetActive(false);
		string id = card != null ? card.idx.ToString() : name;
		_btnInfo.name = "Info_" + id;
		_btnSupporter.name = "Supporter_" + id;
		_btnLock.name = "Lock_" + id;
		_btnInfo.gameObject.SetActive(card != null);
		_btnSupporter.gameObject.SetActive(false);
		_btnLock.gameObject.SetActive(false);
		_lockIcon.SetActive(card != null && card.locked);
		_txtSellPrice.gameObject.SetActive(false);
		_expUpTag.SetActive(false);
		_texName = card != null ? string.Format("cha_2d_tanz_{0:D5}", card.ID) : string.Empty;
		SetCardTex(false);
		SetSelectState(CardSelectState.SelectState.None);
	}

	public PartyManager.MemberData GetMemberData() { return _memberData; }

	public CardInfo GetCardInfo() { return _memberData == null ? null : _memberData._cardInfo; }

	public PartyManager.CharacterType GetCharaType() { return _charaType; }

	public PartyManager.ComposeType GetComposeType() { return _memberData == null ? PartyManager.ComposeType.None : _memberData._composeType; }

	public int GetCost() { return _cost; }

	public int GetSellPrice() { return GetCardInfo() == null ? 0 : GetCardInfo().sellPrice; }

	// The place in the party: main 0 (the leader) to 3, sub 4 and 5; -1 outside it.
	public int GetPartyIdx() { return _partyIdx; }

	// Marks the card as main or sub member at place idx (see GetPartyIdx); isOwnCard: the party is the main party,
	// where place 0 is shown as the leader.
	public void SetPartyTag(PartyManager.CharacterType type, int idx, bool isOwnCard)
	{
		_charaType = type;
		_partyIdx = idx;
		bool show = idx >= 0 && (type == PartyManager.CharacterType.Party || type == PartyManager.CharacterType.Sub);
		_txtPartyTag.gameObject.SetActive(show);
		if (show) _txtPartyTag.text = type == PartyManager.CharacterType.Sub ? "Sub" + (idx - 3) : (idx == 0 && isOwnCard ? "Leader" : "Main" + (idx + 1));
	}

	// The base member of the supporter screen: a tap shows its supporter's ability.
	public void SetupSupporterBase()
	{
		_isSupporterBase = true;
		_txtPartyTag.gameObject.SetActive(false);
		SetSupporterBtn(true, false);
	}

	// The supporter button, naming the member's supporter; enable: it can be tapped.
	public void SetSupporterBtn(bool show, bool enable = true)
	{
		CardInfo card = GetCardInfo();
		_btnSupporter.gameObject.SetActive(show && card != null && card.type == CardType.Chara);
		_btnSupporter.isEnabled = enable;
		charaParameter sup = _memberData != null && _memberData._supporterCharaId > 0 ? DataManager.chara.get(_memberData._supporterCharaId) : null;
		_txtSupporter.text = sup != null ? sup.name : "羁绊";
	}

	// editable: the lock can be switched here.
	public void SetLockState(bool editable)
	{
		CardInfo card = GetCardInfo();
		_lockIcon.SetActive(card != null && card.locked);
		_btnLock.gameObject.SetActive(editable && card != null && card.type == CardType.Chara);
	}

	void ToggleLock()
	{
		CardInfo card = GetCardInfo();
		if (card == null) return;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		card.locked = !card.locked;
		_lockIcon.SetActive(card.locked);
	}

	public void SetItemForSale(bool forSale, bool isRed)
	{
		_txtSellPrice.gameObject.SetActive(forSale);
		if (forSale) SetSellPrice(isRed);
	}

	// isRed: the card can be sold, its price in red.
	public void SetSellPrice(bool isRed)
	{
		_txtSellPrice.gameObject.SetActive(true);
		_txtSellPrice.text = GetSellPrice().ToString();
		_txtSellPrice.color = isRed ? Color.red : Color.gray;
	}

	// The exp-up mark while the statue's exp up runs.
	public void SetExpUpTag(bool show)
	{
		_expUpTag.SetActive(show && DataManager.user.player.onStatueAffect);
	}

	public void SetSelectState(CardSelectState.SelectState state)
	{
		SetSelectState(state, null, state == CardSelectState.SelectState.None);
	}

	public void SetSelectState(CardSelectState.SelectState state, string msg)
	{
		SetSelectState(state, msg, state == CardSelectState.SelectState.None);
	}

	// enable: the card stays bright (it can be tapped to act on it).
	public void SetSelectState(CardSelectState.SelectState state, string msg, bool enable)
	{
		if (_selectState == null && state != CardSelectState.SelectState.None)
		{
			GameObject obj = NGUITools.AddChild(_nullSelectState, Resources.Load("2D/Prefab/Party/SelectState") as GameObject);
			obj.name = "SelectState";
			_selectState = obj.GetComponent<CardSelectState>();
		}
		if (_selectState != null) _selectState.SetState(state, msg);
		_cardTex.color = enable ? Color.white : _colorDisabled;
	}

	public CardSelectState.SelectState GetSelectState()
	{
		return _selectState == null ? CardSelectState.SelectState.None : _selectState.GetSelectState();
	}

	// show: the card can be chosen for the member, with the arrow of how it takes the place.
	public void SetSelectArrow(bool show, SwitchArrowType type)
	{
		_selectArrow.gameObject.SetActive(show);
		_selectArrow.spriteName = type == SwitchArrowType.Leader ? "main_gui_arrow_leader" : (type == SwitchArrowType.Switch ? "main_gui_arrow_switch" : "main_gui_arrow_select");
	}

	public void EnableItem()
	{
		collider.enabled = true;
		SetCardTex(true);
	}

	// Shows the card art, with the blank art while it loads; false hides it.
	public void SetCardTex(bool show)
	{
		StopCoroutine("SetTexture");
		if (!show || _texName.Length == 0) { _cardTex.enabled = false; return; }
		_cardTex.enabled = true;
		if (_cardTex.mainTexture != null && _cardTex.mainTexture.name == _texName) return;
		_cardTex.mainTexture = _resourceManager.GetDummyTanzTex();
		if (gameObject.activeInHierarchy) StartCoroutine("SetTexture");
	}

	IEnumerator SetTexture()
	{
		Texture2D tex;
		while ((tex = _resourceManager.GetTexture(_texName)) == null)
		{
			_resourceManager.LoadTanzakuTexture(_texName);
			yield return null;
		}
		_cardTex.mainTexture = tex;
	}

	public void SetScrollBorder(float left, float right)
	{
		_scrollBorderLeft = left;
		_scrollBorderRight = right;
	}

	// Out of the list's window a card can't be tapped.
	void Update()
	{
		if (_scrollBorderRight <= _scrollBorderLeft) return;
		float x = transform.position.x;
		collider.enabled = x >= _scrollBorderLeft && x <= _scrollBorderRight;
	}

	public float GetCurrentPosX() { return transform.position.x; }

	public float GetLocalPositionX() { return transform.localPosition.x; }

	public void SetLocalPositionX(float x)
	{
		Vector3 pos = transform.localPosition;
		pos.x = x;
		transform.localPosition = pos;
	}

	void OnClick()
	{
		if (_memberData == null) return;
		Send(_isSupporterBase ? "OnSupporterSelect" : "OnCardTap");
	}

	void Send(string message)
	{
		if (_target != null) _target.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
	}
}
