// The "Battle" scene and the battle screen's prefabs, as the saved scene and prefabs hold them: the groups that the
// battle finds by name, the managers, the field camera (MainCamera) over the ground collider (tagged Ground), the UI
// root with its camera and the InterfaceManager's panels, and the buttons sending what the scene's UIButtonMessages
// send.
using System;
using UnityEngine;
using static SceneKit;

public static class BattleScene
{
	const int UILayer = 9;

	public static void Register()
	{
		EngineDriver.RegisterScene("Battle", Build);
		Prefabs();
	}

	static void Build()
	{
		foreach (string g in new[] { "Group_Chara", "Group_Enemy", "Group_Bullet", "Group_Other", "Group_Effect" }) new GameObject(g);

		// the field: the ground under the 6x3 grid of 1.5 cells, one column more on each side
		GameObject field = new GameObject("Field");
		GameObject ground = Node(field.transform, "Ground");
		ground.tag = "Ground";
		BoxCollider box = ground.AddComponent<BoxCollider>();
		box.center = new Vector3(4.5f, -0.05f, 2.25f);
		box.size = new Vector3(12f, 0.1f, 4.5f);

		// the UI: root, camera and the InterfaceManager's panels
		GameObject uiRoot = new GameObject("UI Root");
		uiRoot.SetActive(false);	// woken once wired
		uiRoot.AddComponent<NGUIRootCustom>();
		GameObject uiCamObj = Node(uiRoot.transform, "Camera");
		Camera uiCam = uiCamObj.AddComponent<Camera>();
		uiCam.orthographic = true;
		uiCam.orthographicSize = 1f;
		uiCam.depth = 1f;
		uiCam.cullingMask = 1 << UILayer;
		uiCamObj.transform.localPosition = new Vector3(0f, 0f, -10f);
		uiCamObj.AddComponent<UICamera>();

		GameObject im = Node(uiRoot.transform, "InterfaceManager");
		GameObject gui = Node(im.transform, "PanelBattleGUI");
		PanelBattleGUI pg = gui.AddComponent<PanelBattleGUI>();
		pg._guiCam = Fill(pg, pg._guiCam, uiCam);
		Nest(gui, "_battleGuiRoot", "_txtWaveInfo", "_nullBossWarning", "_pauseButton", "_autoButton", "_fastButton", "_rangeButton", "_skillButton");
		Nest(gui, "_fastButton", "_fastSpriteBase", "_fastSpriteLabel");
		Nest(gui, "_autoButton", "_autoSpriteBase", "_autoSpriteLabel");
		ScreenButton(pg._pauseButton.gameObject, "Btn_Pause", gui, "OnPauseButton");
		ScreenButton(pg._autoButton.gameObject, "Btn_Auto", gui, "OnAutoPlayButton");
		ScreenButton(pg._fastButton.gameObject, "Btn_Fast", gui, "OnFastPlayButton");
		Transform[] treasurePos = new Transform[4];
		for (int i = 0; i < treasurePos.Length; i++) {
			treasurePos[i] = Node(pg._nullTreasure.transform, "TreasurePos" + i).transform;
			treasurePos[i].localPosition = new Vector3(-300f + 60f * i, 280f, 0f);
		}
		pg._treasurePos = treasurePos;
		Place(pg._pauseButton, 420f, 280f);
		Place(pg._autoButton, 420f, 200f);
		Place(pg._fastButton, 420f, 120f);
		Place(pg._rangeButton, 260f, -250f);
		Place(pg._skillButton, 380f, -250f);
		pg._panelResultWin = Fill(pg, pg._panelResultWin, Prefab("2D/Prefab/Battle/Panel_ResultWin"));
		pg._panelResultLose = Fill(pg, pg._panelResultLose, Prefab("2D/Prefab/Battle/Panel_ResultLose"));
		pg._panelResultCasino = Fill(pg, pg._panelResultCasino, Prefab("2D/Prefab/Battle/Panel_ResultCasino"));

		GameObject info = Node(im.transform, "PanelCharaInfo");
		PanelCharaInfo pci = info.AddComponent<PanelCharaInfo>();
		Nest(info, "_nullContent", "_texFace", "_txtName", "_txtHP", "_txtSkill");
		pci._flickCollider.name = "FlickCollider";
		if (pci._flickCollider is BoxCollider flick) flick.size = new Vector3(300f, 150f, 1f);
		info.transform.localPosition = new Vector3(-300f, -240f, 0f);
		Tween(pci._tweener, null, null);
		info.SetActive(false);	// slid in with the first member
		ScreenButton(pg._skillButton.gameObject, "Btn_Skill", info, "OnSkillButton");
		ScreenButton(pg._rangeButton.gameObject, "Btn_Range", info, "OnRangeButton");

		GameObject mana = Node(im.transform, "PanelManaGage");
		mana.transform.localPosition = new Vector3(0f, -280f, 0f);
		mana.AddComponent<PanelManaGage>();
		Node(im.transform, "CharaTexManager").AddComponent<CharaTexManager>();
		DragMarker drag = Node(im.transform, "DragMarker").AddComponent<DragMarker>();
		drag._ground = Fill(drag, drag._ground, box);
		im.AddComponent<InterfaceManager>();
		Nest(im, "_tips", "_txtTips");
		Nest(im, "_timeCounter", "_timeBase", "_txtTime");
		SetLayer(uiRoot.transform, UILayer);

		// the field camera, with the UI camera for its conversions
		GameObject camObj = new GameObject("Main Camera");
		camObj.SetActive(false);
		camObj.tag = "MainCamera";
		Camera cam = camObj.AddComponent<Camera>();
		cam.cullingMask = ~(1 << UILayer);
		camObj.transform.position = new Vector3(4.5f, 9f, -6f);
		camObj.transform.LookAt(new Vector3(4.5f, 0f, 2.25f));
		CameraManager cm = camObj.AddComponent<CameraManager>();
		cm.m_GuiCamera = Fill(cm, cm.m_GuiCamera, uiCam);

		// the managers
		GameObject managers = new GameObject("BattleManager");
		managers.SetActive(false);
		managers.AddComponent<BattleManager>();
		managers.AddComponent<PlayerManager>();
		WarningSigns(managers.AddComponent<EnemyManager>(), field.transform);
		GroundManager gm = managers.AddComponent<GroundManager>();
		gm._bgBaseColor = Color.white;
		gm._bgWarnColor = Color.red;
		managers.AddComponent<BattleEffectManager>();

		camObj.SetActive(true);
		managers.SetActive(true);
		uiRoot.SetActive(true);
	}

	// The enemies' warning signs: one a row where the walkers come in, then one a cell for those falling, then one a
	// cell for those dashing in.
	static void WarningSigns(EnemyManager em, Transform parent)
	{
		EnemyManager.sWarningWork[] work = em._warningWork;
		int depth = 3, width = 6;
		for (int i = 0; i < work.Length; i++) {
			GameObject sign = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Effect/Prefab/BtEffect_Warning"));
			sign.name = "Warning" + i;
			sign.transform.SetParent(parent, false);
			int cell = i < depth ? -1 : (i - depth) % (depth * width);
			sign.transform.position = cell < 0 ? new Vector3(-0.75f, 0f, (i + 0.5f) * 1.5f) : new Vector3((cell % width + 0.5f) * 1.5f, 0f, (cell / width + 0.5f) * 1.5f);
			sign.SetActive(false);
			work[i] = new EnemyManager.sWarningWork { _obj = sign };
		}
	}

	static void Prefabs()
	{
		// the overhead gauge: the HP bars in the base, the gem in its frame, its widgets in depth order
		GameObject gage = Prefab("2D/Prefab/Battle/StatusGage");
		StatusGage sg = gage.AddComponent<StatusGage>();
		Nest(gage, "_objGageBase", "_sprFrame", "_nullGageDamage", "_nullGageHP", "_nullJem", "_nullOtherIcon");
		Nest(gage, "_nullGageHP", "_sprHP");
		Nest(gage, "_nullJem", "_sprJemFrame", "_sprJem", "_nullNoSkill");
		Nest(gage, "_nullOtherIcon", "_sprIconCase", "_sprIconCaseEffect", "_sprIcon");
		sg._widgetList = new UIWidget[] { sg._sprFrame, sg._sprHP, sg._sprJemFrame, sg._sprJem, sg._sprGuest, sg._sprIconCase, sg._sprIconCaseEffect, sg._sprIcon };
		// the floating damage numbers and status badges over it
		foreach (string name in new[] { "TxtDamage", "TxtDamageSystemFont" }) {
			TxtDamage txt = Prefab("2D/Prefab/Battle/" + name).AddComponent<TxtDamage>();
			txt._dispTime = 1f;
			txt._wigetList = new UIWidget[] { txt._damageTxt, txt._iconSprite, txt._weakTxt, txt._weakCase };
		}
		foreach (string name in new[] { "StatusMessage", "StatusMessage_Invalid" }) {
			StatusMessage msg = Prefab("2D/Prefab/Battle/" + name).AddComponent<StatusMessage>();
			msg._wigetList = new UIWidget[] { msg._baseSprite, msg._baseText, msg._iconSprite };
		}
		// the skill chain's count, popping up at the caster
		Prefab("2D/Prefab/Battle/ChainInfo").AddComponent<ChainInfo>()._dispTime = 1f;

		GameObject win = Prefab("2D/Prefab/Battle/Panel_ResultWin");
		win.AddComponent<PanelResultWin>();
		ScreenButton(Child(win.transform, "Btn_ResultNext"), null, win, "OnTap");
		Nest(win, "_nullFriend", "_txtFriend");
		ScreenButton(Child(Find(win.transform, "_nullFriend"), "Btn_FriendOffer"), null, win, "OnFriendOffer");
		ScreenButton(Child(Find(win.transform, "_nullFriend"), "Btn_FriendCancel"), null, win, "OnFriendCancel");

		GameObject lose = Prefab("2D/Prefab/Battle/Panel_ResultLose");
		lose.AddComponent<PanelResultLose>();
		ScreenButton(Find(lose.transform, "_btnContinue").gameObject, "Btn_Continue", lose, "OnContinue");
		ScreenButton(Find(lose.transform, "_btnGiveUp").gameObject, "Btn_GiveUp", lose, "OnGiveUp");

		GameObject casino = Prefab("2D/Prefab/Battle/Panel_ResultCasino");
		casino.AddComponent<PanelResultCasino>();
		ScreenButton(Child(casino.transform, "Btn_ResultCasino"), null, casino, "OnTap");

		GameObject bonus = Prefab("2D/Prefab/Battle/Panel_WaveBonus");
		bonus.AddComponent<PanelWaveBonus>();
		ScreenButton(Child(bonus.transform, "Btn_WaveBonus"), null, bonus, "OnTap");

		// the member picker: its background closes it, each member's button picks that member
		GameObject pick = Prefab("2D/Prefab/Battle/Panel_pauseSelectPanel");
		ScreenButton(Child(pick.transform, "BG"), null, pick, "selectPlayerChara_BackPanel");
		GameObject member = Prefab("2D/Prefab/Battle/Panel_pauseSelect");
		ScreenButton(member, "Btn_SelectChara", member, "Select");
		member.AddComponent<PanelBattleGUI_SelectChara>();

		Prefab("2D/Prefab/Battle/Panel_WaveInfo").AddComponent<PanelWaveInfo>();
		GameObject pilica = Prefab("2D/Prefab/Battle/Panel_PilicaHelp");
		pilica.AddComponent<PanelPilicaHelp>();
		Nest(pilica, "_pilica", "_txtMsg");
	}

	// A new object of the scene under parent.
	static GameObject Node(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	// The value for a serialized field, dropping the object that stood in for it (the field's filler child).
	static T Fill<T>(Component owner, T filler, T value) where T : UnityEngine.Object
	{
		GameObject filled = filler is GameObject g ? g : filler is Component k ? k.gameObject : null;
		if (filled != null && filled.transform.parent == owner.transform && value != filler) UnityEngine.Object.DestroyImmediate(filled);
		return value;
	}

	static void Place(Component c, float x, float y)
	{
		c.transform.localPosition = new Vector3(x, y, 0f);
	}

	// The UI's layer, but for the touch orders' markers on the field.
	static void SetLayer(Transform t, int layer)
	{
		if (t.name == "DragMarker") return;
		t.gameObject.layer = layer;
		foreach (Transform c in t) SetLayer(c, layer);
	}
}
