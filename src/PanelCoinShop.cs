using UnityEngine;

// The soul-stone shop (prefab "2D/Prefab/Shop/Null_CoinShop"): the store's stone packs (buttons Btn_<product_id>) and the stones held.
// A pack is bought through the store: once the store holds a paid transaction for it, DataAccessor's FinishPurchase credits it;
// unpaid, nothing changes. The close button (Btn_ShopClose) hides the shop and sends the close callback.
public class PanelCoinShop : MonoBehaviour
{
	public UIGrid _grid;
	public UILabel _stoneNum;
	public UILabel _message;
	public UIButton _btnClose;

	GameObject _cbTarget;
	string _cbName;
	bool _listed, _buying;

	void Awake()
	{
		UIEventListener.Get(_btnClose.gameObject).onClick += go => Close();
	}

	public void setCloseCallback(GameObject target, string funcName)
	{
		_cbTarget = target;
		_cbName = funcName;
	}

	public void BringIn()
	{
		gameObject.SetActive(true);
		_message.text = "";
		ShowStones();
		if (_listed) return;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.checkStoneItem((res, list) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res != DP_RESULT.OK || list == null) {
				_message.text = Localization.instance.Get("ID_MSG_ACCESS_ERROR");
				return;
			}
			_listed = true;
			foreach (StoneShopInfo info in list) {
				GameObject go = NGUITools.AddChild(_grid.gameObject);
				go.name = "Btn_" + info.product_id;
				go.AddComponent<UILabel>().text = info.name + " " + info.price;
				go.AddComponent<UIButton>();
				UIEventListener.Get(go).onClick += g => Buy(info);
			}
			_grid.Reposition();
		});
	}

	void ShowStones()
	{
		_stoneNum.text = DataManager.user.player.soulStone.ToString("#,0") + Localization.instance.Get("ID_UI_COUNT");
	}

	void Buy(StoneShopInfo info)
	{
		if (_buying) return;
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// The store's transaction for the pack: none until the user has paid.
		if (PurchasePlugin.GetReceipt(info.product_id) == null) {
			PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.FAILED);
			_message.text = Localization.instance.Get("ID_MSG_PURCHASE_CANCEL");
			return;
		}
		_buying = true;
		PurchaseDelegate.SetPurchaseStatus(PurchaseDelegate.ePurchaseStatus.NONE);
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.gameObject.SendMessage("FinishPurchase", info.product_id);
	}

	void Update()
	{
		if (!_buying || PurchaseDelegate.Status == PurchaseDelegate.ePurchaseStatus.NONE) return;
		_buying = false;
		SequenceManager.ShowProgressIcon(false);
		bool ok = PurchaseDelegate.Status == PurchaseDelegate.ePurchaseStatus.FINISH;
		_message.text = Localization.instance.Get(ok ? "ID_MSG_PURCHASE_COMPLETE" : "ID_MSG_PURCHASE_FAILED");
		ShowStones();
	}

	void Close()
	{
		if (_buying) return;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		gameObject.SetActive(false);
		if (_cbTarget != null) _cbTarget.SendMessage(_cbName, SendMessageOptions.DontRequireReceiver);
	}
}
