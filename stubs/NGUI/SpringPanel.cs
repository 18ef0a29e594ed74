// Stand-in for NGUI 2.x's SpringPanel: springs a panel's local position to target, shifting its clip range along, then calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	float mThreshold;

	void Update()
	{
		Transform t = transform;
		if (mThreshold == 0f) mThreshold = (target - t.localPosition).magnitude * 0.005f;
		bool done = false;
		// Time.deltaTime follows the time scale here, unlike NGUI 2.x's SpringPanel, which steps
		// by unscaled real time.
		Vector3 before = t.localPosition, after = NGUIMath.SpringLerp(before, target, strength, Time.deltaTime);
		if (mThreshold >= (after - target).magnitude) { after = target; enabled = false; done = true; }
		t.localPosition = after;
		UIPanel panel = NGUITools.Get<UIPanel>(gameObject);
		if (panel != null)
		{
			Vector4 cr = panel.clipRange;
			cr.x -= after.x - before.x;
			cr.y -= after.y - before.y;
			panel.clipRange = cr;
		}
		if (done && onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.Get<SpringPanel>(go) ?? go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}
