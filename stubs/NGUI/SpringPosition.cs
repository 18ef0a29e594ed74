// Stand-in for NGUI 2.x's SpringPosition: springs the (local or world) position to target, then calls onFinished and callWhenFinished.
using System;
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished(SpringPosition spring);

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public bool worldSpace;
	public bool ignoreTimeScale;
	// Gets callWhenFinished(this) by SendMessage when the spring settles.
	[NonSerialized] public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	float mThreshold;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		Transform t = transform;
		Vector3 pos = worldSpace ? t.position : t.localPosition;
		if (mThreshold == 0f) mThreshold = (target - pos).magnitude * 0.001f;
		pos = NGUIMath.SpringLerp(pos, target, strength, delta);
		bool done = mThreshold >= (target - pos).magnitude;
		if (done) pos = target;
		if (worldSpace) t.position = pos; else t.localPosition = pos;
		if (!done) return;
		if (onFinished != null) onFinished(this);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		enabled = false;
	}
}
