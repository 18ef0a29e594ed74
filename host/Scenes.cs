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
		EngineDriver.RegisterScene("Reward", () => Root("SeqReward", typeof(SeqReward)));
		EngineDriver.RegisterScene("Event", () => UIRoot(typeof(SeqEvent)));
		foreach (string name in new[] { "Shop", "Present", "Friend" }) EngineDriver.RegisterScene(name, () => Root("Seq" + name));
		EngineDriver.RegisterScene("Option", () => UIRoot(typeof(SeqOption)));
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
