// The "Party" scene and the prefabs of the party screens, as the saved scene and prefabs hold them: the panels'
// children nested where the code shows and hides them together, nested panels wired with their own children,
// and the buttons and tweens sending the messages that the scene's UIButtonMessages and tween receivers send.
using UnityEngine;
using static SceneKit;

/// <summary>
/// Registers Build for the "Party" scene and builds the party prefabs at once. Build keeps
/// SeqParty's root inactive while it replaces the nested panels, nests the card list's and the
/// root's children by field name, lays out the scrolling list and attaches buttons and tween
/// receivers, then wakes the root. Prefabs wires the sort drums, the card and supporter rows, the
/// supporter select, the character info with its supporter panels, the drama viewer and the party
/// check in the same way. Scroller gives both card lists the same horizontal layout.
/// </summary>
public static class PartyScene
{
	public static void Register()
	{
		EngineDriver.RegisterScene("Party", Build);
		Prefabs();
	}

	static void Build()
	{
		GameObject root = new GameObject("SeqParty");
		// Components added while the root is inactive don't run Awake or OnEnable until it is
		// activated at the end, so they start with every field below already wired.
		root.SetActive(false);	// woken once wired
		SeqParty seq = root.AddComponent<SeqParty>();
		seq._partyTutorial = Replace(seq._partyTutorial);
		seq._partyTutorial.gameObject.SetActive(false);
		seq._panelPartyList = Replace(seq._panelPartyList);
		Button(seq._panelPartyList._btnSetMain, "Btn_SetMainParty", null, null);

		PanelCardList list = seq._panelCardList = Replace(seq._panelCardList);
		// Order matters here: _listPanel is moved under the list before _listRootChara goes under
		// _listPanel, and _btnSort goes under its tween before its two labels go under it.
		Nest(list.gameObject, "_tweenChara", "_listPanel", "_noCardInfo", "_nullScrollBar", "_listTag");
		Nest(list.gameObject, "_listPanel", "_listRootChara");
		Nest(list.gameObject, "_nullScrollBar", "_transScrollBar");
		Nest(list.gameObject, "_nullCostInfo", "_txtCost");
		Nest(list.gameObject, "_nullCardNum", "_txtCardNum");
		Nest(list.gameObject, "_tweenSortButton", "_btnSort");
		Nest(list.gameObject, "_btnSort", "_txtFilterType", "_txtSortType");
		Scroller(list._listRootChara, list._scrollBorderLeft, list._scrollBorderRight);
		Tween(list._tweenChara, list.gameObject, "TweenReceiverCardList");
		Tween(list._tweenSortButton, list.gameObject, "TweenReceiverSortBtn");
		Button(list._btnSort, "Btn_Sort", list.gameObject, "BringSortList");
		Button(list._nullSortSelect, "Sort_Close", list.gameObject, "DismissSortPanel");
		list._txtCost.name = "TotalCost";
		list._txtCardNum.name = "CardNum";

		Nest(root, "_nullButtons", "_btnReset", "_btnSwitch", "_btnMap", "_btnSelectParty");
		Nest(root, "_btnReset", "_txtReset");
		Nest(root, "_btnSwitch", "_txtSwitch");
		Nest(root, "_btnMap", "_txtMap");
		Button(seq._btnReset, "Btn_Reset", root, "ClearParty");
		Button(seq._btnSwitch, "Btn_Switch", root, "Switch");
		Button(seq._btnMap, "Btn_Map", root, "OnClickMap");
		Button(seq._btnSelectParty, "Btn_SelectParty", root, "BringPartySelDrum");
		Button(seq._nullPartySelDrum, "PartySel_Close", root, "DismissPartySelDrum");
		// Two new children of the root become the side covers, left first, then right.
		seq._sideCover = new[] { Child(root.transform, "SideCoverL"), Child(root.transform, "SideCoverR") };
		// Two labels share one name: one sits under the party select button and the other under
		// the party list, and both are held in _curPartyType.
		seq._curPartyType = new[] { Label(seq._btnSelectParty.transform, "CurPartyType"), Label(seq._panelPartyList.transform, "CurPartyType") };
		seq._fadeBG.SetActive(false);
		root.SetActive(true);
	}

	static void Prefabs()
	{
		// The double drum of the sort panels: filter, sort, voice actor, illustrator and ability drums.
		GameObject drums = Prefab("2D/Prefab/Party/Panel_DrumRoll_double");
		// Five drum roots, named DrumRoot01 to DrumRoot05, each get their own DrumRoll; the index
		// only forms the name.
		for (int i = 1; i <= 5; i++) Child(drums.transform, "DrumRoot0" + i).AddComponent<DrumRoll>();
		Child(drums.transform, "Panel_FadeBG");

		GameObject card = Prefab("2D/Prefab/Party/CardListItem");
		// The collider lets NGUI's taps and drags hit the row, and UIDragPanelContents passes
		// those drags to the scrolling panel, so the list scrolls when dragged on a card.
		card.AddComponent<BoxCollider>();
		card.AddComponent<UIDragPanelContents>();
		card.AddComponent<CardListItem>();
		Nest(card, "_btnSupporter", "_txtSupporter");

		GameObject supItem = Prefab("2D/Prefab/Party/SupporterListItem");
		SupporterSelectItem item = supItem.AddComponent<SupporterSelectItem>();
		supItem.AddComponent<BoxCollider>();
		Nest(supItem, "_nullItemRoot", "_cardTex", "_frameTop", "_frameBtm", "_jobIcon", "_txtCost", "_txtLv", "_txtLvShadow", "_txtAbility", "_txtName",
			"_txtAtk", "_txtHP", "_bonusIcon", "_colAbiBtn", "_abiBtnSprite", "_tweenAbility", "_tweenAbilityInfo", "_btnSelect", "_nullSelectState");
		Nest(supItem, "_tweenAbilityInfo", "_abiInfoWindowSprite", "_txtAbilityInfo");
		Nest(supItem, "_btnSelect", "_txtSelectBtn");
		// An NGUI tweener runs while it is enabled, so both ability tweens are disabled to keep
		// them from playing when the row appears.
		item._tweenAbility.enabled = item._tweenAbilityInfo.enabled = false;
		Button(item._btnSelect, null, supItem, "OnButtonSelect");
		Button(item._colAbiBtn, null, supItem, "SelectAbilirtyBtn");

		GameObject supSel = Prefab("2D/Prefab/Party/Panel_SupporterSelect");
		PanelSupporterSelect sel = supSel.AddComponent<PanelSupporterSelect>();
		Nest(supSel, "_nullSelector", "_nullSelItem", "_nullSortSelect", "_btnSort", "_txtCost", "_listPanel", "_nullScrollBar", "_noCardInfo", "_tweenBaseAbi");
		Nest(supSel, "_btnSort", "_txtFilterType", "_txtSortType");
		Nest(supSel, "_listPanel", "_listRoot");
		Nest(supSel, "_nullScrollBar", "_transScrollBar");
		Nest(supSel, "_tweenBaseAbi", "_abiInfoWindow", "_transAbiName", "_baseAbiInfo", "_abiInfoBaseSprite");
		Nest(supSel, "_transAbiName", "_baseAbiTitle", "_abiNameBaseSprite");
		Scroller(sel._listRoot, sel._scrollBorderLeft, sel._scrollBorderRight);
		Tween(sel._tweenBaseAbi, supSel, "TweenAbiEnd");
		Button(sel._btnSort, "Btn_Sort", supSel, "BringSortList");
		Button(sel._nullSortSelect, "Sort_Close", supSel, "DismissSortPanel");
		Button(sel._abiInfoWindow, "BaseAbiInfo", supSel, "OnTapBaseAbiInfo");
		Button(Child(sel._nullSelector.transform, "Btn_Back"), null, supSel, "Back");
		sel._txtCost.name = "SupporterCost";

		GameObject charaInfo = Prefab("2D/Prefab/Party/UI_Root_CharaInfo");
		CharaInfo info = charaInfo.AddComponent<CharaInfo>();
		info._supporterInfo = Replace(info._supporterInfo);
		// The nested panel's own _panelCharaInfo object is destroyed before the field is pointed
		// at the enclosing CharaInfo. In the other order, the destroy would take the CharaInfo's
		// object, which is the prefab's root.
		Object.DestroyImmediate(info._supporterInfo._panelCharaInfo.gameObject);
		info._supporterInfo._panelCharaInfo = info;
		Nest(info._supporterInfo.gameObject, "_nullSupporter", "_iconTex", "_txtCharaName", "_txtLv", "_txtAbilityName", "_nonActiveAbiInfo");
		Button(Child(info._supporterInfo._nullSupporter.transform, "Btn_SupporterDetail"), null, info._supporterInfo.gameObject, "OnClickDetail");
		info._supporterDetail = Replace(info._supporterDetail);
		SupporterDetailController detail = info._supporterDetail;
		Nest(detail.gameObject, "_tweener", "_nullAbility", "_baseTrans", "_charaIcon", "_labelName", "_labelLv", "_labelAtk", "_labelHP", "_labelHome", "_labelHomeBonus");
		Nest(detail.gameObject, "_nullAbility", "_labelAbilityName", "_labelAbilityExplaination", "_labelAbiActiveState", "_abiActiveIconBase", "_jobIcon");
		Tween(detail._tweener, detail.gameObject, "TweenEnd");
		info._supportAbility = Replace(info._supportAbility);
		// These buttons get names but no target or message.
		Button(info._btnExit, "Btn_Exit", null, null);
		Button(info._btnMap, "Btn_InfoMap", null, null);
		Button(Prefab("2D/Prefab/Scenario/PanelDramaViewer").AddComponent<PanelDrama>()._btnNext, "Btn_Next", null, null);

		// The party check before a quest (opened by the map sequence).
		GameObject check = Prefab("2D/Prefab/Map/Panel_PartyCheck");
		PanelPartyCheck pc = check.AddComponent<PanelPartyCheck>();
		pc._panelPartyWarning = Replace(pc._panelPartyWarning);
		Nest(pc._panelPartyWarning.gameObject, "_nullPanel", "_txtTitle", "_txtWarning");
		Nest(check, "_nullQuestInfo", "_questIcon", "_nullLv", "_txtQuestName", "_txtField", "_tweenText");
		Nest(check, "_nullLv", "_txtQuestLv");
		Nest(check, "_springPanel", "_gridPartyItems");
		Nest(check, "_startButton", "_startLabel");
		// The collider on the new InfoPanel child gives NGUI's touches something to hit over that
		// area.
		Child(check.transform, "InfoPanel").AddComponent<BoxCollider>();
		// Party items are laid out 300 units apart.
		pc._gridPartyItems.cellWidth = 300f;
		Tween(pc._tweener, check, "TweenEventReceiver");
		Tween(pc._tweenText, check, "TweenTxt");
		Button(pc._startButton, "Btn_PartyStart", check, "OnClickDecide");
		Button(pc._backButton, "Btn_PartyCancel", check, "OnClickCancel");
		Button(pc._partyButton, "Btn_PartyEdit", check, "OnClickParty");
	}

	// A list of 100-wide cards from the left of a 700-wide window, where the cards can be tapped.
	static void Scroller(UIGrid grid, Transform left, Transform right)
	{
		// Seven 100-wide cells fill the 700-wide window. With the grid at -300 and UIGrid placing
		// the i-th card at i times cellWidth, cards 0 to 6 sit at -300 to 300, inside the borders
		// at -350 and 350.
		grid.cellWidth = 100f;
		grid.transform.localPosition = new Vector3(-300f, 0f, 0f);
		left.localPosition = new Vector3(-350f, 0f, 0f);
		right.localPosition = new Vector3(350f, 0f, 0f);
	}
}
