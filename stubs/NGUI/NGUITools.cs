// Stand-in for NGUI 2.x's NGUITools: children from prefabs, activation, destruction, colour codes and widget helpers.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	// Colour codes: "[rrggbb]" sets a colour, "[-]" goes back to the previous one.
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

	// Unparents a GameObject at once, so that grids and tables no longer count it, then destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static bool GetActive(GameObject go) => go && go.activeInHierarchy;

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
