// Stand-in for NGUI 2.x's TweenPosition: tweens the local position.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	Transform mTrans;

	public Transform cachedTransform => mTrans ?? (mTrans = transform);

	protected override void OnUpdate(float factor, bool isFinished) { cachedTransform.localPosition = from * (1f - factor) + to * factor; }
}
