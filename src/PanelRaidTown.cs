using UnityEngine;

// The raid town (prefab "2D/Prefab/Map/Panel_RaidTown"): a row (prefab "2D/Prefab/Map/RaidListItem") for each boss of
// the user's raid list (name, level, HP left), read from the server when the town opens. A live boss's row opens the
// party check for it (the recovery select when no soul is left), whose start enters the raid battle with one soul; a
// defeated boss's row takes its reward (the defeat record) and shows it.
public class PanelRaidTown : MonoBehaviour
{
	const int Soul = 1;		// soul spent on a raid battle

	public UIGrid _listGrid;
	public UILabel _message;	// the last defeat record

	GameObject _sequence;
	MapTextureManager _texManager;
	PanelPartyCheck _partyCheck;

	public void Initialize(MapTextureManager texManager, GameObject sequence)
	{
		_texManager = texManager;
		_sequence = sequence;
		Call(DataManager.accessor.updateRaidInfo);
	}

	// A server call, then the list and the last defeat record again.
	void Call(System.Action<System.Action<DP_RESULT>> call)
	{
		SequenceManager.ShowProgressIcon(true);
		call(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res != DP_RESULT.OK)
				SequenceManager.SetErrorWindow(null, Localization.instance.Get("ID_MSG_NETWORK_ERROR") + " (" + res + ")", Localization.instance.Get("ID_UI_OK"));
			ShowList();
		});
	}

	void ShowList()
	{
		foreach (Transform row in _listGrid.transform) Destroy(row.gameObject);
		foreach (RaidInfo boss in DataManager.raid.raidEventList)
		{
			RaidInfo b = boss;
			GameObject row = NGUITools.AddChild(_listGrid.gameObject, Resources.Load("2D/Prefab/Map/RaidListItem") as GameObject);
			row.name = "Raid_" + b.boss_id;
			row.GetComponent<UILabel>().text = b.boss_param.name + " Lv" + b.boss_param.lv + (b.hp > 0 ? " HP " + b.hp : " defeated");
			UIEventListener.Get(row).onClick = go => SelectBoss(b);
		}
		_listGrid.Reposition();
		RaidRecord record = DataManager.raid.record;
		_message.text = record == null ? string.Empty : record.title + "\n" + record.result;
	}

	void SelectBoss(RaidInfo boss)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DataManager.raid.execCurrent = boss;
		if (boss.hp <= 0)
		{
			Call(cb => DataManager.accessor.setRaidRecord(cb, boss.boss_id));
			return;
		}
		if (DataManager.user.player.powerNow < Soul)
		{
			_sequence.SendMessage("OpenRecoverSelect", PanelRecoverSelect.ItemUseType.Raid);
			return;
		}
		_listGrid.gameObject.SetActive(false);
		_partyCheck = NGUITools.AddChild(_sequence, Resources.Load("2D/Prefab/Map/Panel_PartyCheck") as GameObject).GetComponent<PanelPartyCheck>();
		_partyCheck.name = "Panel_PartyCheck";
		_partyCheck.Initialize(_texManager, gameObject, null, boss.boss_param);
		_partyCheck.BringIn();
	}

	// The party check's start: the raid entry with that party and one soul, then the battle.
	void OnClickPartyDecide(int partyIdx)
	{
		FriendInfo helper = DataManager.battle.selectedHelper;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.raidEntry(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res != DP_RESULT.OK)
			{
				SequenceManager.SetErrorWindow(ok => OnClickPartyCancel(),
					Localization.instance.Get("ID_MSG_NETWORK_ERROR") + " (" + res + ")", Localization.instance.Get("ID_UI_OK"));
				return;
			}
			DataManager.raid.usingSoul = Soul;
			SequenceManager.ChangeSequence("Battle");
		}, DataManager.raid.execCurrent.boss_id, Soul, helper == null ? 0 : helper.uid, partyIdx);
	}

	// Back from the party check (or the recovery select) to the bosses.
	public void OnClickPartyCancel()
	{
		if (_partyCheck != null) _partyCheck.Dismiss();
		_partyCheck = null;
		_listGrid.gameObject.SetActive(true);
	}

	void OnTapBack()
	{
		SeqMap._currentTownID = -1;
		_sequence.SendMessage("BackToWorld");
	}
}
