// Stand-in for the FingerGestures touch input library: the static finger events, raised by SimulateTap/SimulateDrag.
using System;
using UnityEngine;

public static class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void FingerMoveEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);

	public static event FingerDownEventHandler OnFingerDown;
	public static event FingerUpEventHandler OnFingerUp;
	public static event FingerMoveEventHandler OnFingerMoveBegin;
	public static event FingerMoveEventHandler OnFingerMove;
	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;

	// Called with the finger's screen point before each event, so the UI camera can update its hit (UICamera.lastHit) as NGUI does each frame.
	public static Action<Vector2> BeforeTouchEvent;

	const float MoveTolerance = 6f;	// pixels a finger moves before a drag begins

	// Down, up, then tap, as the library reports a short touch.
	public static void SimulateTap(Vector2 screenPos)
	{
		Touch(screenPos);
		OnFingerDown?.Invoke(0, screenPos);
		OnFingerUp?.Invoke(0, screenPos, Time.deltaTime);
		OnFingerTap?.Invoke(0, screenPos);
	}

	// Down at from; a small first move begins the move and the drag; then steps moves to to; up at to.
	public static void SimulateDrag(Vector2 from, Vector2 to, int steps = 5)
	{
		steps = Math.Max(1, steps);
		Vector2 dir = to - from;
		float len = dir.magnitude;
		Vector2 prev = len > MoveTolerance ? from + dir * (MoveTolerance / len) : to;
		Touch(from);
		OnFingerDown?.Invoke(0, from);
		Touch(prev);
		OnFingerMoveBegin?.Invoke(0, prev);
		OnFingerMove?.Invoke(0, prev);
		OnFingerDragBegin?.Invoke(0, prev, from);
		for (int i = 1; i <= steps; i++) {
			Vector2 p = from + dir * ((float)i / steps);
			Touch(p);
			OnFingerMove?.Invoke(0, p);
			OnFingerDragMove?.Invoke(0, p, p - prev);
			prev = p;
		}
		Touch(to);
		OnFingerUp?.Invoke(0, to, Time.deltaTime * (steps + 2));
	}

	static void Touch(Vector2 p)
	{
		BeforeTouchEvent?.Invoke(p);
	}
}
