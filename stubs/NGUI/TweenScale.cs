// Stand-in for NGUI 2.x's TweenScale: tweens the local scale (and asks the table above to lay out again when updateTable).
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	public bool updateTable;

	Transform mTrans;
	UITable mTable;

	public Transform cachedTransform => mTrans ?? (mTrans = transform);
	public Vector3 scale { get => cachedTransform.localScale; set => cachedTransform.localScale = value; }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		cachedTransform.localScale = from * (1f - factor) + to * factor;
		if (!updateTable) return;
		if (mTable == null) mTable = NGUITools.FindInParents<UITable>(gameObject);
		if (mTable != null) mTable.repositionNow = true;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
		return comp;
	}
}
