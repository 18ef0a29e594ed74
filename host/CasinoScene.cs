// The casino scenes and prefabs as they are saved: "CasinoRoot" (SeqCasino), "Roulette" (the roulette's UI with
// CasinoManager_Roulette on the object "CasinoManager", loaded additively by SeqCasino), the casino town (PanelTown
// with its header CasinoState) and its quest rows (CasinoListItem), their buttons and tweens sending their messages.
using System.Reflection;
using UnityEngine;
using static SceneKit;

public static class CasinoScene
{
	static readonly string[] Slides = { "SlideRight", "SlideLeft", "SlideTop", "SlideBottom" };	// the flick strips, by FlickSide
	static readonly Vector3[] SlidePos = { new Vector3(300f, 0f), new Vector3(-300f, 0f), new Vector3(0f, 300f), new Vector3(0f, -300f) };
	// what the saved roulette holds hidden until the code shows it
	static readonly string[] Hidden = { "_BoadEffect", "_RouletteStartEffect", "_RotationArrow", "_slideBoad", "_rewardFrameEff", "_rewardFrameLimitedEff",
		"_rouletteLimitedEff", "_rouletteLimitedGetEff", "_rouletteUp" };

	public static void Register()
	{
		EngineDriver.RegisterScene("CasinoRoot", () => new GameObject("SeqCasino").AddComponent<SeqCasino>());
		EngineDriver.RegisterScene("Roulette", Roulette);
		Town();
		Button(Prefab("2D/Prefab/Map/Panel_GetItem").AddComponent<PanelGetItem>()._btnOk, "Btn_GetItemOK", null, null);
	}

	static void Roulette()
	{
		GameObject root = new GameObject("UI Root_Roulette");
		GameObject cam = Child(root.transform, "Camera");
		cam.transform.localPosition = new Vector3(0f, 0f, -100f);
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;
		c.orthographicSize = 400f;
		cam.AddComponent<UICamera>();
		GameObject go = Child(root.transform, "CasinoManager");
		go.SetActive(false);	// woken once wired
		CasinoManager_Roulette mgr = go.AddComponent<CasinoManager_Roulette>();
		// the parts of the arrays: one object each, named after the field and the index (the flick strips by side)
		foreach (FieldInfo f in mgr.GetType().GetFields())
		{
			System.Type t = f.FieldType.GetElementType();
			if (t == null || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))) continue;
			var a = (System.Array)f.GetValue(mgr);
			for (int i = 0; i < a.Length; i++)
			{
				GameObject part = Child(root.transform, f.Name == "_slideBoad" ? Slides[i] : f.Name + i);
				a.SetValue(t == typeof(GameObject) ? part : (object)part.AddComponent(t), i);
				if (f.Name == "_slideBoad")
				{
					part.transform.localPosition = SlidePos[i];
					part.transform.localScale = new Vector3(100f, 100f, 1f);
					part.AddComponent<BoxCollider>();
				}
				if (System.Array.IndexOf(Hidden, f.Name) >= 0) part.SetActive(false);
			}
		}
		foreach (string name in Hidden)
			if (Field(mgr, name) is GameObject hidden) hidden.SetActive(false);
		Button(mgr._buttonSkip.gameObject, "Btn_Skip", go, "OnClickSkip");
		Tween(mgr._pageFader, go, "endFade", 0.3f);
		go.SetActive(true);
	}

	static void Town()
	{
		GameObject town = Prefab("2D/Prefab/Map/Panel_Town");
		PanelTown pt = town.AddComponent<PanelTown>();
		CasinoState state = pt._casinoState = Replace(pt._casinoState);
		Button(state._btnInfo, "Btn_Info", state.gameObject, "OnTapInfo");
		pt._listGrid.arrangement = UIGrid.Arrangement.Vertical;
		pt._listGrid.cellHeight = 100f;

		GameObject row = Prefab("2D/Prefab/Map/CasinoListItem");
		CasinoListItem item = row.AddComponent<CasinoListItem>();
		Button(row, null, row, "Execute");
		Button(item._missionIcon, "Btn_MissionIcon", row, "SelectMissionIcon");
		Nest(row, "_nullLimitedIcon", "_limitedIconBase", "_costRegulation", "_rareRegulation", "_jobRegulation", "_limitedCompare");
		Nest(row, "_costRegulation", "_costNum", "_costShadow");
		Nest(row, "_rareRegulation", "_rare");
		Nest(row, "_jobRegulation", "_jobCategory1", "_jobCategory2");
		Nest(row, "_jobCategory1", "_jobCat1First");
		Nest(row, "_jobCategory2", "_jobCat2First", "_jobCat2Second");
		Nest(row, "_nullMissionNo", "_txtMissionNo");
		Tween(item._missionEffectTween, row, "EffectTweenEnd");
		foreach (UITweener t in new UITweener[] { item._tweenStage, item._tweenStageAttension, item._tweenDifficulty, item._tweenDifficultyAttension }) Tween(t, null, null);
	}

	static object Field(Component c, string name)
	{
		return c.GetType().GetField(name).GetValue(c);
	}
}
