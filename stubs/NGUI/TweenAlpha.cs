// Stand-in for NGUI 2.x's TweenAlpha: tweens the alpha of the object's widget (or panel).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;

	public float alpha
	{
		get { Cache(); return mWidget != null ? mWidget.alpha : mPanel != null ? mPanel.alpha : 0f; }
		set { Cache(); if (mWidget != null) mWidget.alpha = value; else if (mPanel != null) mPanel.alpha = value; }
	}

	void Cache()
	{
		if (mWidget != null || mPanel != null) return;
		mWidget = NGUITools.Get<UIWidget>(gameObject);
		if (mWidget == null) mPanel = NGUITools.Get<UIPanel>(gameObject);
	}

	protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }
}
