using UnityEngine;

// Small timed motions of a node; ResetScale brings its scale back to one over the given seconds, then goes.
public class MotionUtil : MonoBehaviour
{
	public enum eUtilMode { ResetScale }

	eUtilMode _mode;
	float _time, _timer;
	Vector3 _from;

	public void Initialize(eUtilMode mode, float time) {
		_mode = mode;
		_time = time;
		_timer = 0f;
		_from = transform.localScale;
		enabled = true;
	}

	void Update() {
		_timer += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_timer / _time) : 1f;
		if (_mode == eUtilMode.ResetScale) {
			transform.localScale = Vector3.Lerp(_from, Vector3.one, t);
		}
		if (t >= 1f) {
			enabled = false;
		}
	}
}
