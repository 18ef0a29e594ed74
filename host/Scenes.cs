// The table of scene builders. Engine scenes are not written: a builder only creates the root objects
// that the code finds by name and adds the project's components that the scene held.
using UnityEngine;

public static class Scenes
{
	public const string First = "Init";

	public static void Register()
	{
		EngineDriver.RegisterScene(First, () => Root("AppInit", typeof(AppInit)));
		EngineDriver.RegisterScene("Map", () => UIRoot(typeof(SeqMap)));
		// sequences whose screens are not in the first commit
		EngineDriver.RegisterScene("Compose", () => Root("SeqCompose", typeof(SeqCompose)));
		EngineDriver.RegisterScene("Reward", () => SceneKit.Button(UIRoot(typeof(SeqReward)).GetComponent<SeqReward>()._btnNext, "Btn_Next", null, null));
		EngineDriver.RegisterScene("Event", () => SceneKit.Button(UIRoot(typeof(SeqEvent)).GetComponent<SeqEvent>()._btnNext, "Btn_Next", null, null));
		foreach (string name in new[] { "Shop", "Present", "Friend" }) EngineDriver.RegisterScene(name, () => Root("Seq" + name));
		EngineDriver.RegisterScene("Option", () => SceneKit.Button(UIRoot(typeof(SeqOption)).GetComponent<SeqOption>()._btnBack, "Btn_Back", null, null));
		HomeScene.Register();
		PartyScene.Register();
		LotteryScene.Register();
		ItemScene.Register();
		BattleScene.Register();
		CasinoScene.Register();
	}

	// A root object with the project's components that the scene holds.
	static GameObject Root(string name, params System.Type[] components)
	{
		var go = new GameObject(name);
		foreach (System.Type c in components) go.AddComponent(c);
		return go;
	}

	// NGUI's UI root with its camera and the dialogs' parent, holding the sequence's component.
	static GameObject UIRoot(System.Type sequence)
	{
		var go = Root("UI Root");
		var cam = new GameObject("Camera");
		cam.transform.parent = go.transform;
		Camera c = cam.AddComponent<Camera>();
		c.orthographic = true;	// as NGUI's UI root: one UI unit a screen pixel
		c.orthographicSize = Screen.height / 2f;
		cam.AddComponent<UICamera>();
		new GameObject("Null_CommonDialog").transform.parent = go.transform;
		go.AddComponent(sequence);
		return go;
	}
}
