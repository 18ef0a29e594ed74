using UnityEngine;

// A colour fade over the screen: its texture goes from one colour to another in a time, then stays, or is destroyed.
[RequireComponent(typeof(UITexture))]
public class FadeObject : MonoBehaviour
{
	UITexture _tex;
	Color _from, _to;
	float _time, _elapsed;
	bool _started, _destroyOnEnd;

	void Awake()
	{
		_tex = GetComponent<UITexture>();
	}

	// Puts the fade under parent, z in front of (below 0) or behind its siblings.
	public void SetParent(GameObject parent, float z)
	{
		transform.parent = parent.transform;
		transform.localPosition = new Vector3(0f, 0f, z);
		transform.localScale = Vector3.one;
	}

	public void FadeStart(float time, Color from, Color to, bool destroyOnEnd)
	{
		_from = from;
		_to = to;
		_time = time;
		_elapsed = 0f;
		_destroyOnEnd = destroyOnEnd;
		_started = true;
		_tex.color = from;
	}

	public bool isDone()
	{
		return _started && _elapsed >= _time;
	}

	void Update()
	{
		if (!_started || isDone()) return;
		_elapsed += Time.deltaTime;
		_tex.color = Color.Lerp(_from, _to, _time > 0f ? _elapsed / _time : 1f);
		if (isDone() && _destroyOnEnd) Destroy(gameObject);
	}
}
