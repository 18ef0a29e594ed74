using UnityEngine;

// The reward popup (prefab "2D/Prefab/Map/Panel_GetItem"): the item got, its count and a message. It pops in on
// SetEffect; a tap on its OK button closes it, which ends the effect.
public class PanelGetItem : MonoBehaviour
{
	const float PopTime = 0.3f;

	public UILabel _itemName;
	public UILabel _message;
	public UIButton _btnOk;

	bool _shown, _end;

	void Awake()
	{
		UIEventListener.Get(_btnOk.gameObject).onClick += OnClickOk;
	}

	public void InitEffect(ItemDetail item, string msg)
	{
		_itemName.text = Name(item) + " ×" + item.val;
		_message.text = msg;
		_shown = _end = false;
		gameObject.SetActive(false);
	}

	public void SetEffect()
	{
		gameObject.SetActive(true);
		transform.localScale = Vector3.one * 0.01f;
		TweenScale.Begin(gameObject, PopTime, Vector3.one);
		SoundManager.GetSePlayer().PlaySE("SE_TAKARA_OPEN");
		_shown = true;
	}

	public bool IsEffectEnd() { return _end; }

	void OnClickOk(GameObject go)
	{
		if (!_shown) return;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_shown = false;
		_end = true;
		gameObject.SetActive(false);
	}

	static string Name(ItemDetail item)
	{
		switch (item.type)
		{
		case TreasureKind.item: return DataManager.item.GetName(item.id);
		case TreasureKind.card:
			charaParameter chara = DataManager.chara.get(item.id);
			return chara != null ? chara.name : item.type.ToString();
		default: return item.type.ToString();
		}
	}
}
