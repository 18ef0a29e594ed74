using System.Collections.Generic;
using UnityEngine;

// The casino town (prefab "2D/Prefab/Map/Panel_Town"): the header (CasinoState: the user's casino tickets, the
// time-attack page) and a row (CasinoListItem, prefab "2D/Prefab/Map/CasinoListItem") for each time-attack quest
// given. A row's quest goes to the sequence's party check (its OpenPartyCheck); a row's mission icon shows the mission.
public class PanelTown : MonoBehaviour
{
	public static bool _setQuestEffect;	// while the rows are made: the last played quest's cleared mission flies off

	public CasinoState _casinoState;
	public UIGrid _listGrid;
	public UILabel _missionInfo;
	public Transform _effectTarget;		// where a cleared mission's icon flies to

	GameObject _sequence;
	readonly List<CasinoListItem> _items = new List<CasinoListItem>();

	public void Initialize(MapTextureManager texManager, GameObject sequence, QuestDigest[] quests)
	{
		_sequence = sequence;
		_casinoState.Initialize();
		_casinoState.SetTicketNum(DataManager.user.player.item[(int)ItemCode.TICKET_03]);
		_missionInfo.text = string.Empty;
		foreach (CasinoListItem old in _items) old.DestroyItem();
		_items.Clear();
		_setQuestEffect = true;
		foreach (QuestDigest q in quests)
		{
			if (!q.is_casino || q.casino_reward == null) continue;
			QuestCurrent cur = DataManager.quest.findCurrent(q.quest_id);
			CasinoData data = new CasinoData { quest_id = q.quest_id, quest_name = q.name, quest_lv = q.difficulty, quest_stage = string.Empty,
				ticket_num = q.casino_reward.ticket_num, best_time = cur != null ? cur.time_record : 0 };
			GameObject go = NGUITools.AddChild(_listGrid.gameObject, Resources.Load("2D/Prefab/Map/CasinoListItem") as GameObject);
			go.name = "Casino_" + q.quest_id;
			CasinoListItem item = go.GetComponent<CasinoListItem>();
			item.InitCasinoItem(texManager, gameObject, data);
			item.SetMissionClearEffect();
			_items.Add(item);
		}
		_setQuestEffect = false;
		_listGrid.Reposition();
	}

	public Transform GetEffectTargetTrans() { return _effectTarget; }

	void SelectCasino(QuestDigest quest)
	{
		_sequence.SendMessage("OpenPartyCheck", quest);
	}

	// index: the mission's index in the mission list (DataManager.missionlist).
	void ShowMissionInfo(int index)
	{
		MissionDigest m = DataManager.missionlist.GetDigestProgress(index);
		if (m != null) _missionInfo.text = m.name + " / " + m.text + " (" + Mathf.Min(m.crnt, m.max) + "/" + m.max + ")";
	}
}
