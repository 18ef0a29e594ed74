// The prefabs of the item screens as they are saved: the item list with its rows (the "Option" sequence) and the
// recovery select with its choices (opened by the map sequence), their buttons and tweens sending their messages.
using UnityEngine;
using static SceneKit;

public static class ItemScene
{
	public static void Register()
	{
		GameObject list = Prefab("2D/Prefab/Option/Panel_ItemList");
		PanelItemList pl = list.AddComponent<PanelItemList>();
		pl._listRoot.transform.SetParent(pl._dragPanel.transform, false);
		pl._listRoot.cellHeight = 80f;
		pl._msgItemNone.AddComponent<UILabel>().text = "No items.";
		Prefab("2D/Prefab/Option/ItemListItem").AddComponent<ItemListItem>();
		Prefab("2D/Prefab/Map/RecoverItem").AddComponent<RecoverItem>();

		GameObject sel = Prefab("2D/Prefab/Map/Panel_RecoverSelect");
		PanelRecoverSelect rs = sel.AddComponent<PanelRecoverSelect>();
		Transform window = rs._tweenWindow.transform;
		foreach (Component c in new Component[] { rs._transBase, rs._nullList, rs._infoMsg, rs._cutStamiMsg.transform }) c.transform.SetParent(window, false);
		rs._nullList.cellHeight = 80f;
		rs._cutStamiMsg.AddComponent<UILabel>().text = "AP cost cut item held.";
		Tween(rs._tweenWindow, sel, "TweenEventReceiver");
		rs._tweenWindow.from = Vector3.one * 0.01f;
		rs._tweenWindow.to = Vector3.one;
		window.gameObject.SetActive(false);
		ScreenButton(Child(window, "Btn_RecoverClose"), null, sel, "OnTapClose");
		// the web dialog, opened by the item list, the home and the casino
		Button(Prefab("2D/Prefab/Common/Panel_Web").AddComponent<PanelWebDialog>()._btnClose, "Btn_Close", null, null);
	}
}
