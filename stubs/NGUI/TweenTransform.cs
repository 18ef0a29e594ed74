// Stand-in for NGUI 2.x's TweenTransform: tweens position, rotation and scale from one transform (or the start) to another.
using System;
using UnityEngine;

public class TweenTransform : UITweener
{
	// The start; when none, where the object was at the first update.
	[NonSerialized] public Transform from;
	public Transform to;
	public bool parentWhenFinished;

	Transform mTrans;
	Vector3 mPos, mScale;
	Quaternion mRot;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		if (mTrans == null) { mTrans = transform; mPos = mTrans.position; mRot = mTrans.rotation; mScale = mTrans.localScale; }
		Vector3 pos = from != null ? from.position : mPos, scale = from != null ? from.localScale : mScale;
		Quaternion rot = from != null ? from.rotation : mRot;
		mTrans.position = pos * (1f - factor) + to.position * factor;
		mTrans.localScale = scale * (1f - factor) + to.localScale * factor;
		mTrans.rotation = Quaternion.Slerp(rot, to.rotation, factor);
		if (parentWhenFinished && isFinished) mTrans.parent = to;
	}
}
