// Stand-in for NGUI 2.x's TweenColor: tweens the colour of the object's widget.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white, to = Color.white;

	UIWidget mWidget;

	public Color color
	{
		// Only a widget on this object is tweened here; NGUI 2.x's TweenColor also drives a light
		// or renderer material.
		get { Cache(); return mWidget != null ? mWidget.color : Color.black; }
		set { Cache(); if (mWidget != null) mWidget.color = value; }
	}

	void Cache() { if (mWidget == null) mWidget = NGUITools.Get<UIWidget>(gameObject); }

	protected override void OnUpdate(float factor, bool isFinished) { color = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
