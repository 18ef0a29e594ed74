// Stand-in for NGUI 2.x's UITable: lays its children out in rows and columns sized by their widgets' bounds.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction { Down }
	public delegate void OnReposition();

	public int columns;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	public OnReposition onReposition;

	// The children laid out: the shown ones, by name when sorted.
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; i++)
			{
				Transform t = myTrans.GetChild(i);
				if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
			}
			if (sorted) list.Sort((a, b) => string.Compare(a.name, b.name));
			return list;
		}
	}

	void Start() { Reposition(); }
	void LateUpdate() { if (repositionNow) { repositionNow = false; Reposition(); } }

	// Each cell is as wide as the widest child of its column and as high as the highest of its row (plus padding on
	// each side); a child's bounds are put at its cell's left and top (bottom when going Up). columns 0: one row.
	public void Reposition()
	{
		List<Transform> list = children;
		int n = list.Count;
		if (n == 0) { if (onReposition != null) onReposition(); return; }
		int cols = columns > 0 ? Mathf.Min(columns, n) : n, rows = (n + cols - 1) / cols;
		Bounds[] b = new Bounds[n];
		float[] colW = new float[cols], rowH = new float[rows];
		for (int i = 0; i < n; i++)
		{
			Bounds bb = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			Vector3 s = list[i].localScale;
			bb.SetMinMax(Vector3.Scale(bb.min, s), Vector3.Scale(bb.max, s));
			b[i] = bb;
			colW[i % cols] = Mathf.Max(colW[i % cols], bb.size.x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], bb.size.y);
		}
		for (int i = 0; i < n; i++)
		{
			int c = i % cols, r = i / cols;
			float x = 0f, y = 0f;
			for (int k = 0; k < c; k++) x += colW[k] + padding.x * 2f;
			for (int k = 0; k < r; k++) y += rowH[k] + padding.y * 2f;
			Vector3 pos = list[i].localPosition;
			pos.x = x + padding.x - b[i].min.x;
			pos.y = direction == Direction.Down ? -(y + padding.y) - b[i].max.y : y + padding.y - b[i].min.y;
			list[i].localPosition = pos;
		}
		if (onReposition != null) onReposition();
	}
}
