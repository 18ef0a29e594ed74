using System;
using UnityEngine;

// The home sequence ("Map"), on the scene's UI root: the world map (PanelHome with its map and world list), the main
// menu, quick info and the status header; an area's places, each with its quest list (PanelQuestDigest). It acts on
// the home's state, opens the party check for a chosen quest, enters the quest ("Battle") when the party is decided,
// and answers the recovery panel. It makes the panels from their prefabs and joins what the saved prefabs join:
// the references between panels, the parts of arrays, the buttons and their messages.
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
	PanelQuickInfo _quickInfo;
	PanelQuestDigest _questDigest;
	GameObject _area;		// the area's places
	Component _partyCheck;	// PanelPartyCheck, called by name until it is in the build
	int _partyIdx;

	void Start()
	{
		if (_startedWith != DataManager.accessor || _currentWorldID <= 0)
		{
			// a new start: the world shown last time
			_startedWith = DataManager.accessor;
			_currentWorldID = PlayerPrefs.GetInt("WorldId" + TalrorixPlugin.PlayerPref, 1);
			_currentMapType = MapType.World;
			_selectedQuestId = -1;
		}
		SoundManager.GetBgmPlayer().Play("BGM_HOME");
		_texManager = new MapTextureManager();
		NGUITools.AddChild(gameObject).AddComponent<PanelUserInfo>().name = "Panel_UserInfo";
		_menu = CreateMainMenu();
		_quickInfo = CreateQuickInfo();
		_questDigest = CreateQuestDigest();

		QuestDigest quest = DataManager.quest.findDigest(_selectedQuestId);
		if (quest != null)
		{
			// back from the party screen: the party check again
			ShowArea(quest.area_id, quest.place_id);
			OpenPartyCheck(quest);
		}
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
			// a quest banner names its area and place; the raid town has no screen in this build
			if (_currentAreaID >= 0) ShowArea(_currentAreaID, _currentTownID);
			else
			{
				Debug.LogWarning("[Map] no screen for town " + _currentTownID);
				ShowWorld();
			}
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
		_home = CreateHome();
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
		Label(Child(_area, 0), "Label_AreaName", area.name);
		int row = 1;
		foreach (daPlaceInfo place in area.places)
			if (place.enable) Button(Child(_area, row++), string.Format("Place_{0:D4}", place.placeId), place.name, gameObject, "SelectPlace");
		Button(Child(_area, row), "Btn_Back", "Back", gameObject, "BackToWorld");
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

	// A quest icon was tapped (its name ends with the quest's index in the place's list).
	void SelectQuest(GameObject item)
	{
		OpenPartyCheck(DataManager.map.getAreaInfo(_currentAreaID).getPlace(_currentTownID).getQuests()[IdOf(item)]);
	}

	void OpenPartyCheck(QuestDigest quest)
	{
		_selectedQuestId = quest.quest_id;
		_questDigest.Dismiss();
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Map/Panel_PartyCheck") as GameObject);
		go.name = "Panel_PartyCheck";
		_partyCheck = go.GetComponent("PanelPartyCheck");
		if (_partyCheck == null)
		{
			Debug.LogWarning("[Map] PanelPartyCheck is not in the build; quest " + quest.quest_id + " waits for OnClickPartyDecide");
			Destroy(go);
			return;
		}
		PartyCheck("Initialize", _texManager, gameObject, quest, null);
		PartyCheck("BringIn");
	}

	void PartyCheck(string method, params object[] args)
	{
		if (_partyCheck != null) _partyCheck.GetType().GetMethod(method).Invoke(_partyCheck, args);
	}

	// The party check's start: the quest entry with that party, then the battle.
	void OnClickPartyDecide(int partyIdx)
	{
		QuestDigest quest = DataManager.quest.findDigest(_selectedQuestId);
		if (quest == null) return;
		_partyIdx = partyIdx;
		FriendInfo helper = DataManager.battle.selectedHelper;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.questEntry(res => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) return;
			if (res == DP_RESULT.ERR_DATA_MISMATCH && DataManager.user.player.staminaNow < DataManager.user.player.staminaMax)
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
			SequenceManager.ChangeSequence("Battle");
		}, quest.type, quest.quest_id, helper == null ? 0 : helper.uid, partyIdx);
	}

	// Back from the party check (or the recovery panel) to the place's quests.
	void OnClickPartyCancel()
	{
		_selectedQuestId = -1;
		PartyCheck("Dismiss");
		_partyCheck = null;
		_questDigest.BringIn();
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
		OnClickPartyCancel();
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
				SequenceManager.SetErrorWindow(ok => OnClickPartyCancel(),
					Localization.instance.Get(res == full ? fullMsg : "ID_MSG_CANT_AP_RECOVER_BY_ITEM"), Localization.instance.Get("ID_UI_OK"));
			else if (enter) OnClickPartyDecide(_partyIdx);
			else PartyCheck("BringIn");
		});
	}

	// ---- the panels, as their prefabs are made

	PanelHome CreateHome()
	{
		GameObject go = Prefab("Panel_Home");
		PanelHome home = go.GetComponent<PanelHome>();
		PanelHomeMap map = home._panelMap;
		map.name = "Panel_HomeMap";
		map._panelHome = home;
		map._mapTex = map.GetComponent<UITexture>();
		map._nullAreaIcon = map.gameObject;
		home._panelWorldList.name = "Panel_WorldList";
		home._nullEventBanner.sorted = true;
		home._nullEventBanner.columns = 1;
		home._presentNumIcon.transform.parent = home._presentIcon.transform;
		home._presentNum.transform.parent = home._presentNumIcon.transform;
		home._presentAnim.transform.parent = home._presentIcon.transform;
		Button(home._presentIcon.gameObject, "Btn_Present", null, go, "SelectPresent");
		Button(Child(go, 1), "Btn_WorldList", "World", go, "SelectPullTab");
		Button(Child(go, 2), "Btn_Information", "Info", go, "OnTapInformation");
		go.SetActive(true);
		return home;
	}

	PanelMainMenu CreateMainMenu()
	{
		GameObject go = Prefab("Panel_MainMenu");
		PanelMainMenu menu = go.GetComponent<PanelMainMenu>();
		SpringPosition spring = go.GetComponent<SpringPosition>();
		spring.eventReceiver = go;
		spring.callWhenFinished = "DoneSpringPosition";
		menu._menuButtons = new UIButton[(int)PanelMainMenu.MainMenuType.Max];
		for (int i = 0; i < menu._menuButtons.Length; i++)
		{
			string type = ((PanelMainMenu.MainMenuType)i).ToString();
			menu._menuButtons[i] = Button(Child(menu._nullItems, i), "Btn_" + type + "_" + i, type, go, "SelectMenu").GetComponent<UIButton>();
		}
		menu._lotteryNum.transform.parent = menu._lotteryCounter.transform;
		menu._friendReqNum.transform.parent = menu._friendReqCounter.transform;
		menu._lotteryCounter.transform.parent = menu._menuButtons[(int)PanelMainMenu.MainMenuType.Lottery].transform;
		menu._friendReqCounter.transform.parent = menu._menuButtons[(int)PanelMainMenu.MainMenuType.Friend].transform;
		menu._shopSaleIcon.transform.parent = menu._menuButtons[(int)PanelMainMenu.MainMenuType.Shop].transform;
		Button(menu._pullTab.gameObject, "Btn_MenuTab", "Menu", go, "OnTapPullTab");
		go.SetActive(true);
		return menu;
	}

	PanelQuickInfo CreateQuickInfo()
	{
		GameObject go = Prefab("Panel_QuickInfo");
		PanelQuickInfo qi = go.GetComponent<PanelQuickInfo>();
		GameObject panel = qi._tweenPanel.gameObject;
		panel.name = "Panel_Info";
		qi._tweenPanel.eventReceiver = go;
		qi._tweenPanel.callWhenFinished = "TweenEventReceiver";
		qi._gameInfo.name = "Panel_GameInfo";
		qi._panelMission = new PanelMissionBase[2];
		for (int i = 0; i < qi._panelMission.Length; i++)
		{
			PanelMissionBase mission = NGUITools.AddChild(panel).AddComponent<PanelMissionBase>();
			mission.name = i == 0 ? "Panel_MissionNormal" : "Panel_MissionEvent";
			mission._missionType = (MissionType)i;
			mission.gameObject.SetActive(false);
			qi._panelMission[i] = mission;
		}
		PanelPlayerInfo pi = qi._playerInfo;
		pi.name = "Panel_PlayerInfo";
		pi.transform.parent = panel.transform;
		pi._nullPanel = NGUITools.AddChild(pi.gameObject);
		string[] nums = { "Num_Stone", "Num_Gold", "Num_Coin", "Num_Ring", "Num_Card", "Num_RestExp", "Info_RankUp" };
		UILabel[] labels = new UILabel[nums.Length];
		for (int i = 0; i < nums.Length; i++) labels[i] = Label(Child(pi._nullPanel, i), nums[i], string.Empty).GetComponent<UILabel>();
		pi._itemNum = new UILabel[] { labels[0], labels[1], labels[2], labels[3] };
		pi._ownCardNum = labels[4];
		pi._restExpVal = labels[5];
		pi._infoRankUp = labels[6];
		qi._tabEventMission.transform.parent = panel.transform;
		Button(qi._tabEventMission.gameObject, "Tab_MissionEvent", "Event", go, "OnTapTab");
		Button(Child(panel, 1), "Tab_MissionNormal", "Missions", go, "OnTapTab");
		Button(Child(panel, 2), "Tab_PlayerInfo", "Player", go, "OnTapTab");
		Button(Child(panel, 3), "Btn_Close", "Close", go, "OnTapClose");
		Button(qi._fadeBG, "Btn_FadeBG", null, go, "OnTapBG");
		Button(qi._btnPresent.gameObject, "Btn_InfoPresent", null, go, "SelectPresent").SetActive(false);
		qi._nullPresentNum.transform.parent = qi._btnPresent.transform;
		qi._presentNum.transform.parent = qi._nullPresentNum.transform;
		qi._presentAnim.transform.parent = qi._btnPresent.transform;
		Button(qi._openPlayerData, "Btn_PlayerData", "Data");
		Button(qi._openMissionData, "Btn_Missions", "Missions");
		go.SetActive(true);
		return qi;
	}

	PanelQuestDigest CreateQuestDigest()
	{
		GameObject go = Prefab("Panel_QuestDigest");
		PanelQuestDigest qd = go.GetComponent<PanelQuestDigest>();
		Transform panel = qd._nullPanel.transform;
		qd._placeName.transform.parent = panel;
		qd._dragPanel.transform.parent = panel;
		qd._listGrid.transform.parent = qd._dragPanel.transform;
		qd._listGrid.sorted = true;
		Button(Child(qd._nullPanel, 1), "Btn_CloseQuests", "Close", go, "Close");
		qd._nullPanel.SetActive(false);
		go.SetActive(true);
		return qd;
	}

	// An instance of a Map prefab under the UI root, inactive until its parts are joined.
	GameObject Prefab(string name)
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Map/" + name) as GameObject);
		go.name = name;
		go.SetActive(false);
		return go;
	}

	static GameObject Child(GameObject parent, int row)
	{
		GameObject go = NGUITools.AddChild(parent);
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		return go;
	}

	// Names go and gives it the caption text (null: none).
	static GameObject Label(GameObject go, string name, string text)
	{
		go.name = name;
		if (text == null) return go;
		UILabel label = go.GetComponent<UILabel>();
		if (label == null) label = go.AddComponent<UILabel>();
		label.text = text;
		return go;
	}

	// The same, as a button; with func a tap sends func(go) to target, as a saved UIButtonMessage does.
	static GameObject Button(GameObject go, string name, string text, GameObject target = null, string func = null)
	{
		Label(go, name, text);
		if (go.GetComponent<UIButton>() == null) go.AddComponent<UIButton>();
		if (go.GetComponent<Collider>() == null) NGUITools.AddWidgetCollider(go);
		if (func == null) return go;
		UIButtonMessage msg = go.AddComponent<UIButtonMessage>();
		msg.target = target;
		msg.functionName = func;
		return go;
	}

	// The number after the last '_' of an object's name.
	static int IdOf(GameObject go)
	{
		int id;
		int.TryParse(go.name.Substring(go.name.LastIndexOf('_') + 1), out id);
		return id;
	}
}
