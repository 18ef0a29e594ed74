// The prefabs of the item screens as they are saved: the item list with its rows (the "Option" sequence) and the
// recovery select with its choices (opened by the map sequence), their buttons and tweens sending their messages.
using UnityEngine;

public static class ItemScene
{
	public static void Register()
	{
		GameObject list = Resources.Load("2D/Prefab/Option/Panel_ItemList") as GameObject;
		PanelItemList pl = list.AddComponent<PanelItemList>();
		pl._listRoot.transform.SetParent(pl._dragPanel.transform, false);
		pl._listRoot.cellHeight = 80f;
		pl._msgItemNone.AddComponent<UILabel>().text = "No items.";
		(Resources.Load("2D/Prefab/Option/ItemListItem") as GameObject).AddComponent<ItemListItem>();
		(Resources.Load("2D/Prefab/Map/RecoverItem") as GameObject).AddComponent<RecoverItem>();

		GameObject sel = Resources.Load("2D/Prefab/Map/Panel_RecoverSelect") as GameObject;
		PanelRecoverSelect rs = sel.AddComponent<PanelRecoverSelect>();
		Transform window = rs._tweenWindow.transform;
		foreach (Component c in new Component[] { rs._transBase, rs._nullList, rs._infoMsg, rs._cutStamiMsg.transform }) c.transform.SetParent(window, false);
		rs._nullList.cellHeight = 80f;
		rs._cutStamiMsg.AddComponent<UILabel>().text = "AP cost cut item held.";
		rs._tweenWindow.enabled = false;
		rs._tweenWindow.duration = 0.2f;
		rs._tweenWindow.from = Vector3.one * 0.01f;
		rs._tweenWindow.to = Vector3.one;
		rs._tweenWindow.eventReceiver = sel;
		rs._tweenWindow.callWhenFinished = "TweenEventReceiver";
		window.gameObject.SetActive(false);
		GameObject close = Blank(window, "Btn_RecoverClose");
		close.AddComponent<BoxCollider>();
		close.AddComponent<UIButton>();
		UIButtonMessage m = close.AddComponent<UIButtonMessage>();
		m.target = sel;
		m.functionName = "OnTapClose";
	}

	static GameObject Blank(Transform parent, string name)
	{
		GameObject go = Object.Instantiate(Resources.Load("Host/Blank") as GameObject) as GameObject;
		go.name = name;
		go.transform.SetParent(parent, false);
		return go;
	}
}
