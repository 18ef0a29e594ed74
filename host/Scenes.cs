// The table of scene builders. Engine scenes are not written: a builder only creates the root objects
// that the code finds by name and adds the project's components that the scene held.
using UnityEngine;

public static class Scenes
{
	public const string First = "Init";

	public static void Register()
	{
		EngineDriver.RegisterScene(First, () => new GameObject("AppInit").AddComponent<AppInit>());
		EngineDriver.RegisterScene("Map", () => Root("SeqMap", "SeqMap"));
	}

	// A root object with the components named (by class name, as a saved scene holds them).
	static GameObject Root(string name, params string[] components)
	{
		var go = new GameObject(name);
		foreach (string c in components) go.AddComponent(c);
		return go;
	}
}
