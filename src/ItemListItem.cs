using UnityEngine;

// A row of PanelItemList (prefab "2D/Prefab/Option/ItemListItem"): an item or the soul stones, with its name and count.
// A tap disables the row and sends the owner OnTapItem(this); the owner enables it again when it is done.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class ItemListItem : MonoBehaviour
{
	public UILabel _txtName;
	public UILabel _txtNum;

	GameObject _target;
	int _itemId;
	bool _isSoulStone;

	public void InitItem(GameObject target, int itemId, int num)
	{
		Init(target, itemId, false, DataManager.item.GetName(itemId), num);
	}

	public void InitSoulStone(GameObject target, int num)
	{
		Init(target, 0, true, "精灵石", num);
	}

	void Init(GameObject target, int itemId, bool isSoulStone, string name, int num)
	{
		_target = target;
		_itemId = itemId;
		_isSoulStone = isSoulStone;
		_txtName.text = name;
		_txtNum.text = "×" + num;
		EnableButton(true);
	}

	public bool IsSoulStone() { return _isSoulStone; }

	public int GetItemId() { return _itemId; }

	// Whether using it now does something: a recovery item while its gauge is not full (the fever one only in a fever),
	// the statue while its exp up is not running.
	public bool IsUseable()
	{
		PlayerInfo p = DataManager.user.player;
		switch ((ItemCode)_itemId)
		{
		case ItemCode.STAMINA_01:
		case ItemCode.STAMINA_03:
			return p.staminaNow < p.staminaMax;
		case ItemCode.STAMINA_02:
			return p.staminaNow < p.staminaMax && DataManager.cover != null && DataManager.cover.feverMode != FeverType.None;
		case ItemCode.GUTS_01:
		case ItemCode.GUTS_02:
			return p.powerNow < p.powerMax;
		case ItemCode.STATUE_01:
			return p.item[_itemId] > 0 && !p.onStatueAffect;
		}
		return false;
	}

	public void EnableButton(bool enable)
	{
		GetComponent<UIButton>().isEnabled = enable;
	}

	void OnClick()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		EnableButton(false);
		_target.SendMessage("OnTapItem", this);
	}
}
