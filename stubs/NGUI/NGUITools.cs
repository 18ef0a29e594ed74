// Stand-in for NGUI 2.x's NGUITools: children from prefabs, activation, destruction, sounds, colour codes and widget helpers.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	static AudioListener mListener;
	static bool mLoaded;
	static float mGlobalVolume = 1f;

	public static float soundVolume
	{
		get { if (!mLoaded) { mLoaded = true; mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f); } return mGlobalVolume; }
		set { if (mGlobalVolume != value) { mLoaded = true; mGlobalVolume = value; PlayerPrefs.SetFloat("Sound", value); } }
	}

	public static Vector2 screenSize => new Vector2(Screen.width, Screen.height);

	public static AudioSource PlaySound(AudioClip clip) => PlaySound(clip, 1f, 1f);
	public static AudioSource PlaySound(AudioClip clip, float volume) => PlaySound(clip, volume, 1f);
	// Plays the clip on an AudioSource beside the scene's AudioListener (one is made when the scene has none).
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		if (mListener == null)
		{
			mListener = Object.FindObjectOfType(typeof(AudioListener)) as AudioListener;
			if (mListener == null) { GameObject go = new GameObject("_AudioListener"); Object.DontDestroyOnLoad(go); mListener = go.AddComponent<AudioListener>(); }
		}
		if (!mListener.enabled || !GetActive(mListener.gameObject)) return null;
		AudioSource source = Get<AudioSource>(mListener.gameObject) ?? mListener.gameObject.AddComponent<AudioSource>();
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	// Colour codes: "[rrggbb]" sets a colour, "[-]" goes back to the previous one.
	public static int ParseHex(char ch)
	{
		if (ch >= '0' && ch <= '9') return ch - '0';
		if (ch >= 'a' && ch <= 'f') return ch - 'a' + 10;
		if (ch >= 'A' && ch <= 'F') return ch - 'A' + 10;
		return 0xF;
	}
	public static Color ParseColor(string text, int offset)
	{
		int r = (ParseHex(text[offset]) << 4) | ParseHex(text[offset + 1]);
		int g = (ParseHex(text[offset + 2]) << 4) | ParseHex(text[offset + 3]);
		int b = (ParseHex(text[offset + 4]) << 4) | ParseHex(text[offset + 5]);
		return new Color(r / 255f, g / 255f, b / 255f);
	}
	public static string EncodeColor(Color c)
	{
		int C(float v) => Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
		return C(c.r).ToString("X2") + C(c.g).ToString("X2") + C(c.b).ToString("X2");
	}
	// Length of the colour code at index (0 when there is none).
	internal static int SymbolLength(string text, int index)
	{
		if (text[index] != '[') return 0;
		if (index + 2 < text.Length && text[index + 1] == '-' && text[index + 2] == ']') return 3;
		if (index + 7 < text.Length && text[index + 7] == ']')
		{
			for (int i = 1; i < 7; i++) if (!System.Uri.IsHexDigit(text[index + i])) return 0;
			return 8;
		}
		return 0;
	}
	public static string StripSymbols(string text)
	{
		if (text == null) return null;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++) { int n = SymbolLength(text, i); if (n > 0) i += n - 1; else sb.Append(text[i]); }
		return sb.ToString();
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(go, parent);
		return go;
	}
	// Instantiates the prefab under parent with a reset local transform and the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(go, parent);
		return go;
	}
	static void Attach(GameObject go, GameObject parent)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in Components<UIWidget>(go, true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	// A trigger box around the object's widgets, as NGUI gives to buttons.
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		Collider col = Get<Collider>(go);
		BoxCollider box = col as BoxCollider;
		if (box == null) { if (col != null) Object.DestroyImmediate(col); box = go.AddComponent<BoxCollider>(); }
		int depth = CalculateNextDepth(go);
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform);
		box.isTrigger = true;
		box.center = b.center + Vector3.back * (depth * 0.25f);
		box.size = new Vector3(b.size.x, b.size.y, 0f);
		return box;
	}

	public static void MarkParentAsChanged(GameObject go)
	{
		foreach (UIWidget w in Components<UIWidget>(go, true)) w.MarkAsChanged();
	}

	public static GameObject GetRoot(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = Get<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}

	public static bool IsChild(Transform parent, Transform child)
	{
		if (parent == null || child == null) return false;
		for (; child != null; child = child.parent) if (child == parent) return true;
		return false;
	}

	// Unparents a GameObject at once, so that grids and tables no longer count it, then destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}
	public static void DestroyImmediate(Object obj) { if (obj != null) Object.DestroyImmediate(obj); }

	public static void Broadcast(string funcName) => Broadcast(funcName, null);
	public static void Broadcast(string funcName, object param)
	{
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>()) go.SendMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
	}

	public static bool GetActive(GameObject go) => go && go.activeInHierarchy;
	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static void SetActiveSelf(GameObject go, bool state) { if (go != null) go.SetActive(state); }
	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, state);
	}

	// Lookups that never add a component (a placeholder object would add what GetComponent asks of it);
	// activeOnly skips the subtrees switched off below go, so an inactive grid still measures its items.
	internal static T Get<T>(GameObject go) where T : Component
	{
		T[] a = go.GetComponents<T>();
		return a.Length > 0 ? a[0] : null;
	}
	internal static T[] Components<T>(GameObject go, bool activeOnly) where T : Component
	{
		List<T> list = new List<T>();
		Collect(go.transform, activeOnly, list);
		return list.ToArray();
	}
	static void Collect<T>(Transform t, bool activeOnly, List<T> list) where T : Component
	{
		if (activeOnly && !t.gameObject.activeSelf) return;
		list.AddRange(t.GetComponents<T>());
		for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), activeOnly, list);
	}
}
