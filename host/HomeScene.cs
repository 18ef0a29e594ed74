// The prefabs of the home ("Map") panels as they are saved: the home with its map and present icon, the main menu,
// quick info with its mission lists and player data, a place's quest list, the helper select, the raid town with its
// boss rows; their parts nested where the code shows and hides them together, nested panels wired, and the buttons,
// spring and tween sending their messages.
using UnityEngine;
using static SceneKit;

/// <summary>
/// Builds the home panels' prefabs one after another from Register. Each is built by taking the
/// prefab object, adding its panel component and wiring the fields that component exposes: the
/// objects behind them are renamed or moved, captioned and turned into buttons that send a method
/// name to the panel's object. New parts come from Child, which stacks them 60 units apart down the
/// parent. Nest moves existing objects under another and keeps their local positions. Button is
/// Label followed by ScreenButton, so each button gets its name and, unless its text is null, a
/// UILabel caption.
/// </summary>
public static class HomeScene
{
	public static void Register()
	{
		RaidTown();
		Home();
		MainMenu();
		QuickInfo();
		QuestDigest();
		HelperSelect();
	}

	static void Home()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_Home");
		PanelHome home = go.AddComponent<PanelHome>();
		// The map panel is the object the PanelHome field already refers to. It is renamed,
		// pointed back at the home and given its texture, and its own object is set as
		// _nullAreaIcon.
		PanelHomeMap map = home._panelMap;
		map.name = "Panel_HomeMap";
		map._panelHome = home;
		map._mapTex = map.gameObject.AddComponent<UITexture>();
		map._nullAreaIcon = map.gameObject;
		home._panelWorldList.name = "Panel_WorldList";
		home._nullEventBanner.sorted = true;
		home._nullEventBanner.columns = 1;
		// The count icon and the animation go under the present icon, and the count label goes
		// under the count icon, so showing or hiding the present icon's object takes all of them
		// with it.
		Nest(home._presentIcon, home._presentNumIcon, home._presentAnim);
		Nest(home._presentNumIcon, home._presentNum);
		Button(home._presentIcon.gameObject, "Btn_Present", null, go, "SelectPresent");
		// Rows 1 and 2 put these buttons 60 and 120 units below the panel's origin.
		Button(Child(go, 1), "Btn_WorldList", "World", go, "SelectPullTab");
		Button(Child(go, 2), "Btn_Information", "Info", go, "OnTapInformation");
	}

	static void RaidTown()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_RaidTown");
		go.AddComponent<PanelRaidTown>();
		Button(Child(go, 1), "Btn_RaidBack", "Back", go, "OnTapBack");
		Button(Prefab("2D/Prefab/Map/RaidListItem"), null, string.Empty);
	}

	static void MainMenu()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_MainMenu");
		PanelMainMenu menu = go.AddComponent<PanelMainMenu>();
		SpringPosition spring = go.AddComponent<SpringPosition>();
		spring.eventReceiver = go;
		spring.callWhenFinished = "DoneSpringPosition";
		// There is one button per MainMenuType value below Max, each a row of _nullItems. Value 0
		// is row 0 at y 0 and value 3 is row 3 at y -180. Each is named Btn_ plus the value's name
		// and index, is captioned with that name and sends SelectMenu to the panel.
		menu._menuButtons = new UIButton[(int)PanelMainMenu.MainMenuType.Max];
		for (int i = 0; i < menu._menuButtons.Length; i++)
		{
			string type = ((PanelMainMenu.MainMenuType)i).ToString();
			menu._menuButtons[i] = Button(Child(menu._nullItems, i), "Btn_" + type + "_" + i, type, go, "SelectMenu").GetComponent<UIButton>();
		}
		// The counters get their numbers first and are then moved onto their buttons, which must
		// already be in _menuButtons, so each badge moves and hides with its menu button.
		Nest(menu._lotteryCounter, menu._lotteryNum);
		Nest(menu._friendReqCounter, menu._friendReqNum);
		Nest(menu._menuButtons[(int)PanelMainMenu.MainMenuType.Lottery], menu._lotteryCounter);
		Nest(menu._menuButtons[(int)PanelMainMenu.MainMenuType.Friend], menu._friendReqCounter);
		Nest(menu._menuButtons[(int)PanelMainMenu.MainMenuType.Shop], menu._shopSaleIcon);
		Button(menu._pullTab.gameObject, "Btn_MenuTab", "Menu", go, "OnTapPullTab");
	}

	static void QuickInfo()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_QuickInfo");
		PanelQuickInfo qi = go.AddComponent<PanelQuickInfo>();
		GameObject panel = qi._tweenPanel.gameObject;
		panel.name = "Panel_Info";
		Tween(qi._tweenPanel, go, "TweenEventReceiver");
		qi._gameInfo.name = "Panel_GameInfo";
		// Both mission panels sit at row 0 of the info panel, one over the other, and start
		// hidden. Each takes its MissionType from its index: 0 is named the normal panel and 1 the
		// event panel.
		qi._panelMission = new PanelMissionBase[2];
		for (int i = 0; i < qi._panelMission.Length; i++)
		{
			PanelMissionBase mission = Child(panel, 0).AddComponent<PanelMissionBase>();
			mission.name = i == 0 ? "Panel_MissionNormal" : "Panel_MissionEvent";
			mission._missionType = (MissionType)i;
			mission.gameObject.SetActive(false);
			qi._panelMission[i] = mission;
		}
		PanelPlayerInfo pi = qi._playerInfo;
		pi.name = "Panel_PlayerInfo";
		Nest(panel, pi, qi._tabEventMission);
		pi._nullPanel = Child(pi.gameObject, 0);
		// The order of these names fixes the fields set below: indexes 0 to 3 become _itemNum, 4
		// the owned card count, 5 the remaining experience and 6 the rank-up note. Each label
		// starts empty and sits one row lower than the last, so index 4 is at y -240.
		string[] names = { "Num_Stone", "Num_Gold", "Num_Coin", "Num_Ring", "Num_Card", "Num_RestExp", "Info_RankUp" };
		UILabel[] labels = new UILabel[names.Length];
		for (int i = 0; i < names.Length; i++) labels[i] = Label(Child(pi._nullPanel, i), names[i], string.Empty).GetComponent<UILabel>();
		pi._itemNum = new[] { labels[0], labels[1], labels[2], labels[3] };
		pi._ownCardNum = labels[4];
		pi._restExpVal = labels[5];
		pi._infoRankUp = labels[6];
		Button(qi._tabEventMission.gameObject, "Tab_MissionEvent", "Event", go, "OnTapTab");
		Button(Child(panel, 1), "Tab_MissionNormal", "Missions", go, "OnTapTab");
		Button(Child(panel, 2), "Tab_PlayerInfo", "Player", go, "OnTapTab");
		Button(Child(panel, 3), "Btn_Close", "Close", go, "OnTapClose");
		Button(qi._fadeBG, "Btn_FadeBG", null, go, "OnTapBG");
		// The present button starts inactive, and its count and animation are nested under it, so
		// they start hidden with it.
		Button(qi._btnPresent.gameObject, "Btn_InfoPresent", null, go, "SelectPresent").SetActive(false);
		Nest(qi._btnPresent, qi._nullPresentNum, qi._presentAnim);
		Nest(qi._nullPresentNum, qi._presentNum);
		Button(qi._openPlayerData, "Btn_PlayerData", "Data");
		Button(qi._openMissionData, "Btn_Missions", "Missions");
	}

	static void QuestDigest()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_QuestDigest");
		PanelQuestDigest qd = go.AddComponent<PanelQuestDigest>();
		Nest(qd._nullPanel, qd._placeName, qd._dragPanel);
		Nest(qd._dragPanel, qd._listGrid);
		qd._listGrid.sorted = true;
		Button(Child(qd._nullPanel, 1), "Btn_CloseQuests", "Close", go, "Close");
		// The panel is hidden only after its parts and close button are nested under it, so they
		// start hidden too.
		qd._nullPanel.SetActive(false);
	}

	static void HelperSelect()
	{
		GameObject go = Prefab("2D/Prefab/Map/Panel_HelperSelect");
		go.AddComponent<PanelHelperSelect>();
		Button(Child(go, 1), "Btn_NoHelper", "No helper", go, "OnClickNoHelper");
		Button(Child(go, 2), "Btn_HelperBack", "Back", go, "OnClickBack");
	}

	// A new object under parent, in a column of rows.
	static GameObject Child(GameObject parent, int row)
	{
		GameObject go = NGUITools.AddChild(parent);
		// Row 0 sits at the parent's origin and each further row 60 units lower, so row 2 is at y
		// -120.
		go.transform.localPosition = new Vector3(0f, -60f * row, 0f);
		return go;
	}

	// Moves the children under parent.
	static void Nest(Object parent, params Object[] children)
	{
		// Parent and children may each be a GameObject or a Component; any other Object fails the
		// cast. Passing false keeps each child's local position, which now counts from the new
		// parent.
		Transform p = parent is GameObject pg ? pg.transform : ((Component)parent).transform;
		foreach (Object c in children) (c is GameObject g ? g.transform : ((Component)c).transform).SetParent(p, false);
	}

	// Names go and gives it the caption text (null: none).
	static GameObject Label(GameObject go, string name, string text)
	{
		go.name = name;
		// A null text leaves the object without a UILabel, while an empty string adds one with no
		// caption.
		if (text != null) go.AddComponent<UILabel>().text = text;
		return go;
	}

	// The same, as a button; with fn a tap sends fn(go) to target, as a saved UIButtonMessage does.
	static GameObject Button(GameObject go, string name, string text, GameObject target = null, string fn = null)
	{
		return ScreenButton(Label(go, name, text), name, target, fn);
	}
}
