using System;
using UnityEngine;

// The cover laid over the screen while a sequence changes: it fades out, runs the action while covered,
// then fades back in (for FadeWait only after Finish). Nothing is drawn; _alpha is the cover's opacity.
public class LoadingTransition : MonoBehaviour
{
	public enum TransitionState
	{
		FadeOut,
		Covered,
		FadeIn,
		Max,	// idle
	}

	const float FadeTime = 0.3f;

	TransitionState _state = TransitionState.Max;
	TransitionType _type;
	Action _onCovered;
	bool _finished;
	float _alpha;

	public TransitionState state { get { return _state; } }

	// A transition started while one runs fades on from the current cover; both actions run once covered.
	public void Begin(TransitionType type, Action onCovered)
	{
		_type = type;
		_onCovered += onCovered;
		_finished = type != TransitionType.FadeWait;
		_state = TransitionState.FadeOut;
		if (type == TransitionType.None) Advance(0f);
	}

	public void Finish()
	{
		_finished = true;
	}

	void Update()
	{
		Advance(Time.unscaledDeltaTime);
	}

	void Advance(float dt)
	{
		float step = _type == TransitionType.None ? 1f : dt / FadeTime;
		switch (_state)
		{
		case TransitionState.FadeOut:
			_alpha = Mathf.Min(1f, _alpha + step);
			if (_alpha < 1f) break;
			_state = TransitionState.Covered;
			Action cb = _onCovered;
			_onCovered = null;
			if (cb != null) cb();
			break;
		case TransitionState.Covered:
			if (_finished) _state = TransitionState.FadeIn;
			break;
		case TransitionState.FadeIn:
			_alpha = Mathf.Max(0f, _alpha - step);
			if (_alpha <= 0f) _state = TransitionState.Max;
			break;
		}
	}
}
