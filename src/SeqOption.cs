using UnityEngine;

// The option sequence ("Option" of the main menu): for now the item list (prefab "2D/Prefab/Option/Panel_ItemList")
// and a button back to the map.
public class SeqOption : MonoBehaviour
{
	public UIButton _btnBack;

	void Start()
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Option/Panel_ItemList") as GameObject);
		go.name = "Panel_ItemList";
		go.GetComponent<PanelItemList>().InitItemList();
		UIEventListener.Get(_btnBack.gameObject).onClick += OnClickBack;
	}

	void OnClickBack(GameObject go)
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_btnBack.isEnabled = false;
		SequenceManager.ChangeSequence("Map");
	}
}
