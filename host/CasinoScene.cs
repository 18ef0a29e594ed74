// The casino scenes and prefabs as they are saved: "CasinoRoot" (SeqCasino), "Roulette" (the roulette's UI with
// CasinoManager_Roulette on the object "CasinoManager", loaded additively by SeqCasino), the casino town (PanelTown
// with its header CasinoState) and its quest rows (CasinoListItem), their buttons and tweens sending their messages.
using System.Reflection;
using UnityEngine;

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
		var fader = mgr._pageFader;
		fader.enabled = false;
		fader.duration = 0.3f;
		fader.eventReceiver = go;
		fader.callWhenFinished = "endFade";
		go.SetActive(true);
	}

	static void Town()
	{
		GameObject town = Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject;
		PanelTown pt = town.AddComponent<PanelTown>();
		GameObject old = pt._casinoState.gameObject;
		CasinoState state = pt._casinoState = Child(town.transform, "_casinoState").AddComponent<CasinoState>();
		Object.DestroyImmediate(old);
		Button(state._btnInfo, "Btn_Info", state.gameObject, "OnTapInfo");
		pt._listGrid.arrangement = UIGrid.Arrangement.Vertical;
		pt._listGrid.cellHeight = 100f;

		GameObject row = Resources.Load("2D/Prefab/Map/CasinoListItem") as GameObject;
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
		item._missionEffectTween.enabled = false;
		item._missionEffectTween.duration = 0.2f;
		item._missionEffectTween.eventReceiver = row;
		item._missionEffectTween.callWhenFinished = "EffectTweenEnd";
		foreach (UITweener t in new UITweener[] { item._tweenStage, item._tweenStageAttension, item._tweenDifficulty, item._tweenDifficultyAttension })
		{
			t.enabled = false;
			t.duration = 0.2f;
		}
	}

	static object Field(Component c, string name)
	{
		return c.GetType().GetField(name).GetValue(c);
	}

	// A new object under parent that fills the serialized fields of what is added to it, as a prefab's object does.
	static GameObject Child(Transform parent, string name)
	{
		GameObject go = Object.Instantiate(Resources.Load("Host/Blank") as GameObject) as GameObject;
		go.name = name;
		go.transform.SetParent(parent, false);
		return go;
	}

	static void Nest(GameObject root, string parent, params string[] children)
	{
		Transform p = Find(root.transform, parent);
		foreach (string c in children) Find(root.transform, c).SetParent(p, false);
	}

	static Transform Find(Transform t, string name)
	{
		if (t.name == name) return t;
		foreach (Transform c in t) { Transform f = Find(c, name); if (f != null) return f; }
		return null;
	}

	// A button: named as a user taps it (null: kept), sending fn to target on a tap.
	static void Button(GameObject go, string name, GameObject target, string fn)
	{
		if (name != null) go.name = name;
		if (go.GetComponents<Collider>().Length == 0) go.AddComponent<BoxCollider>();
		UIButtonMessage m = go.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = fn;
	}
}
