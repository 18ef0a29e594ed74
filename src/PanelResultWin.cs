using UnityEngine;

// The won battle's result: the earnings (EXP, money, levels), a tap, then the dropped items' boxes opened one by one
// (a tap skips a box), then, after a battle with a helper who isn't a friend, the offer of a friend request (which a
// tutorial may hold back); IsDone when all is through.
public class PanelResultWin : MonoBehaviour
{
	enum eState { Summary, Treasure, FriendWait, Friend, Done }

	public UILabel _txtTitle;
	public UILabel _txtExp;
	public UILabel _txtGold;
	public UILabel _txtLevel;
	public UILabel _txtItem;
	public GameObject _nullBox;		// parent of the item boxes
	public GameObject _nullFriend;	// the friend request, with its buttons
	public UILabel _txtFriend;

	eState _state = eState.Summary;
	daBattleEarning _earning;
	int _boxIndex;
	ItemTreasureBox _box;
	FriendInfo _helper;

	public void SetResult(daBattleEarning earning, bool timeup)
	{
		_earning = earning;
		_txtTitle.text = timeup ? "TIME UP" : "WIN";
		_txtExp.text = "EXP +" + earning.exp;
		_txtGold.text = "GOLD +" + (earning.gold + earning.bonus_gold);
		_txtLevel.text = earning.nowLv > earning.prevLv ? string.Format("LEVEL UP Lv{0} > Lv{1}", earning.prevLv, earning.nowLv) : "Lv" + earning.nowLv;
		_txtItem.text = "ITEM " + (earning.treasure != null ? earning.treasure.Length : 0);
		_nullFriend.SetActive(false);
		FriendInfo helper = DataManager.battle.selectedHelper;
		_helper = helper != null && !helper.isFriend ? helper : null;
		_state = eState.Summary;
	}

	// A tap on the panel: goes on from the earnings, or skips the box being opened.
	public void OnTap()
	{
		if (_state == eState.Summary) {
			_boxIndex = 0;
			_state = eState.Treasure;
			NextBox();
		} else if (_state == eState.Treasure && _box != null && !_box.IsAnimationEnd()) {
			_box.SkipAnimation();
		}
	}

	void NextBox()
	{
		if (_box != null) Destroy(_box.gameObject);
		_box = null;
		if (_earning.treasure != null && _boxIndex < _earning.treasure.Length) {
			GameObject obj = NGUITools.AddChild(_nullBox, Resources.Load("2D/Prefab/Battle/ItemTreasureBox") as GameObject);
			_box = obj.GetComponent<ItemTreasureBox>();
			_box.Initialize(_earning.treasure[_boxIndex++], true);
			_box.StartAnimation(0f);
			return;
		}
		_state = _helper != null ? eState.FriendWait : eState.Done;
	}

	void Update()
	{
		if (_state == eState.Treasure && (_box == null || _box.IsAnimationEnd())) NextBox();
		if (_state == eState.FriendWait && !BattleManager.Get().IsWaitReqFriend()) SetStartReqFriend();
	}

	// Opens the friend request now (a tutorial's cue, or when nothing holds it back).
	public void SetStartReqFriend()
	{
		if (_helper == null || _state == eState.Friend || _state == eState.Done) return;
		charaParameter cp = _helper.card != null ? DataManager.chara.get(_helper.card.ID) : null;
		_txtFriend.text = Localization.instance.Get("ID_UI_FRIEND_OFFER") + (cp != null ? " " + cp.name : string.Empty);
		_nullFriend.SetActive(true);
		_state = eState.Friend;
	}

	public void OnFriendOffer()
	{
		if (_state != eState.Friend) return;
		_nullFriend.SetActive(false);
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.friendOfferAfterBattle(result => {
			SequenceManager.ShowProgressIcon(false);
			_state = eState.Done;
		}, _helper.uid);
	}

	public void OnFriendCancel()
	{
		if (_state != eState.Friend) return;
		_nullFriend.SetActive(false);
		_state = eState.Done;
	}

	public bool IsDone()
	{
		return _state == eState.Done;
	}
}
