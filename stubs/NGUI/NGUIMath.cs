// Stand-in for NGUI 2.x's NGUIMath: widget bounds, rectangle constraints and the spring maths of panels and springs.
using UnityEngine;

public static class NGUIMath
{
	// Pivot offset of a widget as NGUI 2.x defines it (top-left is 0,0; bottom-right is -1,1).
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		int i = (int)pv;
		return new Vector2(-(i % 3) * 0.5f, (i / 3) * 0.5f);
	}

	public static Bounds CalculateRelativeWidgetBounds(Transform trans) => CalculateRelativeWidgetBounds(trans, trans);

	// Bounds of the active widgets under child, in root's local space (each widget spans relativeSize scaled by its transform).
	public static Bounds CalculateRelativeWidgetBounds(Transform root, Transform child)
	{
		UIWidget[] widgets = NGUITools.Components<UIWidget>(child.gameObject, true);
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
		foreach (UIWidget w in widgets)
		{
			Vector2 size = w.relativeSize, offset = w.pivotOffset;
			float x = (offset.x + 0.5f) * size.x, y = (offset.y - 0.5f) * size.y;
			size *= 0.5f;
			Transform t = w.cachedTransform;
			for (int c = 0; c < 4; c++)
			{
				Vector3 p = new Vector3(c < 2 ? x - size.x : x + size.x, (c == 1 || c == 2) ? y + size.y : y - size.y, 0f);
				p = root.InverseTransformPoint(t.TransformPoint(p));
				min = Vector3.Min(min, p);
				max = Vector3.Max(max, p);
			}
		}
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		b.SetMinMax(min, max);
		return b;
	}

	// Offset that moves the rectangle inside the area (or the area inside it when it is larger).
	public static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}

	// Fraction of the way a spring covers in deltaTime: 1 - (1 - strength/1000)^ms, as NGUI's per-millisecond loop.
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		return 1f - Mathf.Pow(1f - Mathf.Clamp01(0.001f * strength), ms);
	}
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) => Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));

	// Dampens the velocity over deltaTime and returns the distance travelled meanwhile.
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		if (deltaTime > 1f) deltaTime = 1f;
		float f = 1f - strength * 0.001f;
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float total = Mathf.Pow(f, ms);
		Vector3 travelled = velocity * ((total - 1f) / Mathf.Log(f));
		velocity = velocity * total;
		return travelled * 0.06f;
	}
}
