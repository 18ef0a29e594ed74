using UnityEngine;

// A choice of PanelRecoverSelect (prefab "2D/Prefab/Map/RecoverItem"): the soul stones or a recovery item, with its
// name and how many the player has. A tap sends the owner SelectItem(this); one the player has none of can't be tapped.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class RecoverItem : MonoBehaviour
{
	public UILabel _txtName;
	public UILabel _txtNum;

	GameObject _target;
	TreasureKind _type;
	int _itemId;

	public void Initialize(GameObject target, PanelRecoverSelect.ItemUseType useType, TreasureKind type, int itemId)
	{
		_target = target;
		_type = type;
		_itemId = itemId;
		PlayerInfo p = DataManager.user.player;
		int num = type == TreasureKind.stone ? p.soulStone : p.item[itemId];
		_txtName.text = GetItemName();
		_txtNum.text = "×" + num;
		GetComponent<UIButton>().isEnabled = num > 0;
	}

	public ItemCode GetItemCode() { return (ItemCode)_itemId; }

	public TreasureKind GetItemType() { return _type; }

	public string GetItemName()
	{
		return _type == TreasureKind.stone ? "精灵石" : DataManager.item.GetName(_itemId);
	}

	void OnClick()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_target.SendMessage("SelectItem", this);
	}
}
