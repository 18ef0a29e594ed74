using System;
using UnityEngine;

// The home sequence ("Map"), on the scene's UI root: the world map (PanelHome with its map and world list), the main
// menu, quick info and the status header; an area's places, each with its quest list (PanelQuestDigest), whose time
// attacks open the casino town (PanelTown); the raid banner's raid town (PanelRaidTown). It acts on the home's state,
// opens the helper select and the party check for a chosen quest, enters the quest ("Battle") when the party is
// decided, and answers the recovery panel.
public class SeqMap : MonoBehaviour
{
	public enum MapType { World, Area }
	public enum RecoverSoulItem { Use_Stone, Use_Guts_01, Use_Guts_02 }

	public static int _currentWorldID;				// the world shown, kept as "WorldId"; 0: none yet
	public static int _currentAreaID = -1;
	public static int _currentTownID = -1;			// the place of the area
	public static MapType _currentMapType = MapType.World;
	public static int _raidBossTownID = 1000;		// the town of the raid bosses (in no area)
	public static int _selectedQuestId = -1;		// the quest of the party check, kept while the party is edited
	public static int presentBoxWarningNum = 50;	// presents that make a full card box worth a warning

	static DataAccessor _startedWith;	// the start of the program that the statics belong to

	MapTextureManager _texManager;
	PanelHome _home;
	PanelMainMenu _menu;
	PanelQuestDigest _questDigest;
	PanelTown _town;		// the casino town of a place's time attacks
	PanelRaidTown _raidTown;
	GameObject _area;		// the area's places
	PanelPartyCheck _partyCheck;
	int _partyIdx;

	void Start()
	{
		if (_startedWith != DataManager.accessor || _currentWorldID <= 0)
		{
			// a new start: the world shown last time
			_startedWith = DataManager.accessor;
			_currentWorldID = PlayerPrefs.GetInt("WorldId" + TalrorixPlugin.PlayerPref, 1);
			_currentMapType = MapType.World;
			_currentTownID = -1;
			_selectedQuestId = -1;
			PanelHelperSelect._isHelperSelected = false;
		}
		// back on the map after the tutorial's last step: the tutorial ends and the map opens again without it
		if (TutorialManager.IsRunning() && !TutorialManager.IsTutorialSequence()) TutorialManager.NextTutorialSequence(true);
		SoundManager.GetBgmPlayer().Play("BGM_HOME");
		_texManager = new MapTextureManager();
		NGUITools.AddChild(gameObject).AddComponent<PanelUserInfo>().name = "Panel_UserInfo";
		_menu = Panel<PanelMainMenu>("Panel_MainMenu");
		Panel<PanelQuickInfo>("Panel_QuickInfo");
		_questDigest = Panel<PanelQuestDigest>("Panel_QuestDigest");

		QuestDigest quest = DataManager.quest.findDigest(_selectedQuestId);
		if (quest != null)
		{
			// back from the party screen: the party check again
			ShowArea(quest.area_id, quest.place_id);
			OpenPartyCheck(quest);
		}
		else if (_currentTownID == _raidBossTownID) OpenRaidTown();
		else if (_currentMapType == MapType.Area) ShowArea(_currentAreaID, _currentTownID);
		else ShowWorld();
	}

	void Update()
	{
		if (_home == null) return;
		switch (_home.GetCurrentState())
		{
		case PanelHome.HomeState.SelectArea:
			ShowArea(_home.GetSelectedArea(), -1);
			break;
		case PanelHome.HomeState.SelectBanner:
			// a quest banner names its area and place, the raid banner the raid town
			if (_currentAreaID >= 0) ShowArea(_currentAreaID, _currentTownID);
			else OpenRaidTown();
			break;
		case PanelHome.HomeState.SelectPresent:
			_home.Dismiss();
			SequenceManager.ChangeSequence("Present");
			break;
		case PanelHome.HomeState.CoverOpeningDrama:
			_home.Dismiss();
			SequenceManager.ChangeSequence("Event");
			break;
		}
	}

	void ShowWorld()
	{
		CloseArea();
		_currentMapType = MapType.World;
		if (_home != null) _home.DestroyWorldMap();
		_home = Panel<PanelHome>("Panel_Home");
		_home.Initialize();
		_menu.StandBy();
	}

	// The area's places (placeId >= 0: with that place's quests open).
	void ShowArea(int areaId, int placeId)
	{
		daAreaInfo area = DataManager.map.getAreaInfo(areaId);
		if (area == null)
		{
			ShowWorld();
			return;
		}
		if (_home != null) _home.DestroyWorldMap();
		_home = null;
		CloseArea();
		_currentMapType = MapType.Area;
		_currentAreaID = areaId;
		_currentWorldID = area.worldId;
		_area = NGUITools.AddChild(gameObject);
		_area.name = "Panel_Area";
		Line("Label_AreaName", area.name, 0);
		int row = 1;
		foreach (daPlaceInfo place in area.places)
			if (place.enable) Line(string.Format("Place_{0:D4}", place.placeId), place.name, row++, "SelectPlace");
		Line("Btn_Back", "Back", row, "BackToWorld");
		_menu.StandBy();
		SequenceManager.FinishTransition();
		if (placeId >= 0) OpenPlace(placeId);
	}

	void CloseArea()
	{
		if (_area != null)
		{
			_area.SetActive(false);
			Destroy(_area);
		}
		_area = null;
		_questDigest.Dismiss();
		CloseTown();
	}

	void BackToWorld()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		ShowWorld();
	}

	void SelectPlace(GameObject button)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		OpenPlace(IdOf(button));
	}

	// The place's quests, after the first-time explanation of a kind of quest among them.
	void OpenPlace(int placeId)
	{
		daPlaceInfo place = DataManager.map.getAreaInfo(_currentAreaID).getPlace(placeId);
		if (place == null) return;
		CloseTown();
		_currentTownID = placeId;
		_questDigest.InitDigest(_texManager, place);
		QuestDigest[] quests = place.getQuests();
		Transform grid = _questDigest._listGrid.transform;
		for (int i = 0; i < grid.childCount; i++)
			if (grid.GetChild(i).gameObject.activeSelf) grid.GetChild(i).GetComponent<QuestDigestItem>().SetQuestName(quests[IdOf(grid.GetChild(i).gameObject)].name);
		foreach (QuestDigest q in quests)
		{
			eFirstDescID id;
			if (q.type == QuestType.Card) id = eFirstDescID.CHARA_QUEST;
			else if (q.type == QuestType.Campaign) id = eFirstDescID.CHAIN_QUEST;
			else continue;
			if (DataManager.user.player.CheckClientFlag(FirstDesc._itemList[(int)id].flag)) continue;
			FirstDesc.ShowFirstDesc(_questDigest.BringIn, id, GameObject.Find("Null_CommonDialog"), true);
			return;
		}
		_questDigest.BringIn();
	}

	// A quest icon was tapped (its name ends with the quest's index in the place's list); a time attack's opens the casino.
	void SelectQuest(GameObject item)
	{
		QuestDigest[] quests = DataManager.map.getAreaInfo(_currentAreaID).getPlace(_currentTownID).getQuests();
		if (quests[IdOf(item)].is_casino) OpenTown(quests);
		else OpenPartyCheck(quests[IdOf(item)]);
	}

	// The casino town (PanelTown) with the place's time attacks; a row's quest comes back to OpenPartyCheck.
	void OpenTown(QuestDigest[] quests)
	{
		_questDigest.Dismiss();
		if (_town == null) _town = Panel<PanelTown>("Panel_Town");
		_town.gameObject.SetActive(true);
		_town.Initialize(_texManager, gameObject, quests);
	}

	void CloseTown()
	{
		if (_town != null) Destroy(_town.gameObject);
		_town = null;
		if (_raidTown != null) Destroy(_raidTown.gameObject);
		_raidTown = null;
	}

	// The raid town with the user's raid bosses, in place of the world map; its back button returns to the world.
	void OpenRaidTown()
	{
		if (_home != null) _home.DestroyWorldMap();
		_home = null;
		CloseArea();
		_raidTown = Panel<PanelRaidTown>("Panel_RaidTown");
		_raidTown.Initialize(_texManager, gameObject);
		_menu.StandBy();
		SequenceManager.FinishTransition();
	}

	// The helper select first (its choice comes back here), then the party check.
	void OpenPartyCheck(QuestDigest quest)
	{
		_selectedQuestId = quest.quest_id;
		_questDigest.Dismiss();
		if (_town != null) _town.gameObject.SetActive(false);
		if (!PanelHelperSelect._isHelperSelected)
		{
			Panel<PanelHelperSelect>("Panel_HelperSelect").Initialize(gameObject, quest);
			return;
		}
		_partyCheck = Panel<PanelPartyCheck>("Panel_PartyCheck");
		_partyCheck.Initialize(_texManager, gameObject, quest, null);
		_partyCheck.BringIn();
	}

	// The party check's start: the quest entry with that party, then the battle.
	void OnClickPartyDecide(int partyIdx)
	{
		QuestDigest quest = DataManager.quest.findDigest(_selectedQuestId);
		if (quest == null) return;
		DataManager.battle.partyIdx = _partyIdx = partyIdx;
		FriendInfo helper = DataManager.battle.selectedHelper;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.questEntry(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res == DP_RESULT.ERR_DATA_MISMATCH && DataManager.user.player.staminaNow < quest.stamina)
			{
				// the server can't take the quest's AP: the recovery select, then the entry again
				OpenRecoverSelect(PanelRecoverSelect.ItemUseType.Normal);
				return;
			}
			if (res != DP_RESULT.OK)
			{
				SequenceManager.SetErrorWindow(ok => OnClickPartyCancel(),
					Localization.instance.Get("ID_MSG_NETWORK_ERROR") + " (" + res + ")", Localization.instance.Get("ID_UI_OK"));
				return;
			}
			_selectedQuestId = -1;
			PanelHelperSelect._isHelperSelected = false;
			SequenceManager.ChangeSequence("Battle");
		}, quest.type, quest.quest_id, helper == null ? 0 : helper.uid, partyIdx);
	}

	// Back from the helper select, the party check (or the recovery panel) to the place's quests (or casino town).
	void OnClickPartyCancel()
	{
		_selectedQuestId = -1;
		PanelHelperSelect._isHelperSelected = false;
		if (_partyCheck != null) _partyCheck.Dismiss();
		_partyCheck = null;
		if (_town != null) _town.gameObject.SetActive(true);
		else _questDigest.BringIn();
	}

	// The recovery panel's answers: AP for the quest entry (then it is entered again), the soul for a raid (then the
	// party check is shown again).
	void RecoverAP(ITEMUSE_TYPE type)
	{
		Recover(cb => DataManager.accessor.recoverAP(cb, type, (int)ItemCode.STAMINA_01), DP_RESULT.ERR_USER_FULL_STAMINA, "ID_MSG_AP_MAX", true);
	}

	// Only the fever stamina item comes this way.
	void UseItem(Component item)
	{
		Recover(cb => DataManager.accessor.useItem(cb, (int)ItemCode.STAMINA_02, DataManager.cover.feverMode != FeverType.None ? 1 : 0),
			DP_RESULT.ERR_ITEM_FEVER_FINISHED, "ID_MSG_END_OF_FEVER_TIME", true);
	}

	void RecoverSoul(RecoverSoulItem item)
	{
		ItemCode code = item == RecoverSoulItem.Use_Guts_01 ? ItemCode.GUTS_01 : ItemCode.GUTS_02;
		Recover(cb => DataManager.accessor.recoverBP(cb, item == RecoverSoulItem.Use_Stone ? ITEMUSE_TYPE.USE_STONE : ITEMUSE_TYPE.USE_ITEM, (int)code),
			DP_RESULT.ERR_USER_FULL_POWER, "ID_MSG_SOUL_MAX", false);
	}

	void RecoverAPCancel()
	{
		OnClickPartyCancel();
	}

	void RecoverSoulCancel()
	{
		_raidTown.OnClickPartyCancel();
	}

	// The recovery select (prefab "2D/Prefab/Map/Panel_RecoverSelect", made once): AP (Normal) or the soul (Raid).
	void OpenRecoverSelect(PanelRecoverSelect.ItemUseType type)
	{
		PanelRecoverSelect panel = GetComponentInChildren<PanelRecoverSelect>(true);
		if (panel == null)
		{
			panel = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Map/Panel_RecoverSelect") as GameObject).GetComponent<PanelRecoverSelect>();
			panel.name = "Panel_RecoverSelect";
		}
		panel.Initialize(gameObject, type);
		panel.BringIn();
	}

	void Recover(Action<Action<DP_RESULT>> call, DP_RESULT full, string fullMsg, bool enter)
	{
		SequenceManager.ShowProgressIcon(true);
		call(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res != DP_RESULT.OK)
				SequenceManager.SetErrorWindow(ok => { if (enter) OnClickPartyCancel(); else RecoverSoulCancel(); },
					Localization.instance.Get(res == full ? fullMsg : "ID_MSG_CANT_AP_RECOVER_BY_ITEM"), Localization.instance.Get("ID_UI_OK"));
			else if (enter) OnClickPartyDecide(_partyIdx);
			else if (_partyCheck != null) _partyCheck.BringIn();
		});
	}

	// A panel made from its Map prefab under the UI root.
	T Panel<T>(string prefab) where T : Component
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Map/" + prefab) as GameObject);
		go.name = prefab;
		return go.GetComponent<T>();
	}

	// A line of the area's list: a label, and a button when func is given (a tap sends func(line) here).
	GameObject Line(string name, string text, int row, string func = null)
	{
		UILabel label = NGUITools.AddChild(_area).AddComponent<UILabel>();
		label.name = name;
		label.text = text;
		label.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		if (func == null) return label.gameObject;
		label.gameObject.AddComponent<UIButton>();
		NGUITools.AddWidgetCollider(label.gameObject);
		UIButtonMessage msg = label.gameObject.AddComponent<UIButtonMessage>();
		msg.target = gameObject;
		msg.functionName = func;
		return label.gameObject;
	}

	// The number after the last '_' of an object's name.
	static int IdOf(GameObject go)
	{
		int id;
		int.TryParse(go.name.Substring(go.name.LastIndexOf('_') + 1), out id);
		return id;
	}
}
