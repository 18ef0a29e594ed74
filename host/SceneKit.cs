// The helpers that the scene files share in shaping the saved scenes and prefabs: blank objects, nesting, buttons, tweens.
using UnityEngine;

public static class SceneKit
{
	// The blank prefab of path (made on first load), shaped by the scene files.
	public static GameObject Prefab(string path)
	{
		return Resources.Load(path) as GameObject;
	}

	// A new object under parent that fills the serialized fields of what is added to it, as a prefab's object does.
	public static GameObject Child(Transform parent, string name)
	{
		GameObject go = Object.Instantiate(Resources.Load("Host/Blank") as GameObject) as GameObject;
		go.name = name;
		go.transform.SetParent(parent, false);
		return go;
	}

	// The component in place of a nested panel whose own fields are empty: a new one, wired with its children.
	public static T Replace<T>(T old) where T : Component
	{
		T c = Child(old.transform.parent, old.name).AddComponent<T>();
		Object.DestroyImmediate(old.gameObject);
		return c;
	}

	public static UILabel Label(Transform parent, string name)
	{
		return Child(parent, name).AddComponent<UILabel>();
	}

	// Moves the named children of root (found at any depth) under the one named parent.
	public static void Nest(GameObject root, string parent, params string[] children)
	{
		Transform p = Find(root.transform, parent);
		foreach (string c in children) Find(root.transform, c).SetParent(p, false);
	}

	public static Transform Find(Transform t, string name)
	{
		if (t.name == name) return t;
		foreach (Transform c in t) { Transform f = Find(c, name); if (f != null) return f; }
		return null;
	}

	// A button: named as a user taps it (null: kept), sending fn to target on a tap as a saved UIButtonMessage does (null: nothing more).
	public static GameObject Button(Component c, string name, GameObject target, string fn) { return Button(c.gameObject, name, target, fn); }
	public static GameObject Button(GameObject go, string name, GameObject target, string fn)
	{
		if (name != null) go.name = name;
		if (go.GetComponents<Collider>().Length == 0) go.AddComponent<BoxCollider>();
		if (fn == null) return go;
		UIButtonMessage m = go.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = fn;
		return go;
	}

	// The same with NGUI's UIButton (its colours and state, listed on the screen).
	public static GameObject ScreenButton(Component c, string name, GameObject target, string fn) { return ScreenButton(c.gameObject, name, target, fn); }
	public static GameObject ScreenButton(GameObject go, string name, GameObject target, string fn)
	{
		if (go.GetComponents<UIButton>().Length == 0) go.AddComponent<UIButton>();
		return Button(go, name, target, fn);
	}

	// A tween that waits to be played and tells target when it ends.
	public static void Tween(UITweener tween, GameObject target, string fn, float duration = 0.2f)
	{
		tween.enabled = false;
		tween.duration = duration;
		tween.eventReceiver = target;
		tween.callWhenFinished = fn;
	}
}
