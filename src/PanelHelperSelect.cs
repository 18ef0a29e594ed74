using UnityEngine;

// The helper select between a quest of the map and its party check (prefab "2D/Prefab/Map/Panel_HelperSelect"): a row
// for each helper of the helper list (friends first, as DataManager.battle.helper gives them) and one for none. The
// choice becomes the battle's selectedHelper and goes back to the sequence's OpenPartyCheck; Back to its
// OnClickPartyCancel.
public class PanelHelperSelect : MonoBehaviour
{
	public static bool _isHelperSelected;	// a helper (or none) is chosen for the quest picked on the map

	public UIGrid _listGrid;

	GameObject _sequence;
	QuestDigest _quest;

	public void Initialize(GameObject sequence, QuestDigest quest)
	{
		_sequence = sequence;
		_quest = quest;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.getHelperList(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null || DataManager.battle.helper == null) return;
			foreach (FriendInfo h in DataManager.battle.helper)
			{
				charaParameter chara = DataManager.chara.get(h.card.ID);
				UILabel label = NGUITools.AddChild(_listGrid.gameObject).AddComponent<UILabel>();
				label.name = "Helper_" + h.uid;
				label.text = (chara == null ? string.Empty : chara.name) + " Lv." + h.card.lv + (h.isFriend ? " (Friend)" : string.Empty);
				label.gameObject.AddComponent<UIButton>();
				NGUITools.AddWidgetCollider(label.gameObject);
				UIEventListener.Get(label.gameObject).onClick += go => Select(h);
			}
			_listGrid.Reposition();
		});
	}

	void Select(FriendInfo helper)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DataManager.battle.selectedHelper = helper;
		_isHelperSelected = true;
		Close("OpenPartyCheck", _quest);
	}

	void OnClickNoHelper()
	{
		Select(null);
	}

	void OnClickBack()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Close("OnClickPartyCancel", null);
	}

	void Close(string func, QuestDigest quest)
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
		_sequence.SendMessage(func, quest);
	}
}
