// Stand-in for NGUI 2.x's UIDraggablePanel: drags scroll a clipped panel's contents (panel moves, clip range shifts back), with momentum and spring-back.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public enum DragEffect { None, Momentum, MomentumAndSpring }
	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public bool disableDragIfFits;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public bool repositionClipping;
	public OnDragFinished onDragFinished;

	UIPanel mPanel;
	Vector3 mMomentum = Vector3.zero;
	bool mPressed, mShouldMove = true;

	// The panel on this object (added when there is none, as NGUI requires one).
	UIPanel panel { get { if (mPanel == null) mPanel = NGUITools.Get<UIPanel>(gameObject) ?? gameObject.AddComponent<UIPanel>(); return mPanel; } }

	// The contents' widget bounds in the panel's local space.
	public Bounds bounds => NGUIMath.CalculateRelativeWidgetBounds(transform, transform);

	// Whether a drag may move the contents: always, unless disableDragIfFits and they fit in the clip area.
	bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			Vector4 clip = panel.clipRange;
			Bounds b = bounds;
			float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
			if (!Mathf.Approximately(scale.x, 0f) && (b.min.x < clip.x - hx || b.max.x > clip.x + hx)) return true;
			if (!Mathf.Approximately(scale.y, 0f) && (b.min.y < clip.y - hy || b.max.y > clip.y + hy)) return true;
			return false;
		}
	}

	// Brings the contents back inside the clip area: at once, or by a SpringPanel with MomentumAndSpring. True if they were outside.
	public bool RestrictWithinBounds(bool instant)
	{
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (constraint.magnitude <= 0.001f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring) SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		else { MoveRelative(constraint); mMomentum = Vector3.zero; }
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = NGUITools.Get<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	// Scrolls so that the contents' bounds sit at x (0 left .. 1 right) and y (0 top .. 1 bottom) of the clip area.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = panel.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (panel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			Vector2 soft = panel.clipSoftness;
			left -= soft.x; right += soft.x; bottom -= soft.y; top += soft.y;
		}
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			transform.localPosition = pos;
		}
		cr.x = ox;
		cr.y = oy;
		panel.clipRange = cr;
	}

	public void ResetPosition() { SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false); }

	// Moves the panel by a local offset and its clip range the other way.
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}

	// A finger down on the contents stops the motion; lifting it springs them back inside and calls onDragFinished.
	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		mShouldMove = shouldMove;
		if (!mShouldMove) return;
		mPressed = pressed;
		if (pressed) { mMomentum = Vector3.zero; DisableSpring(); return; }
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
		if (onDragFinished != null) onDragFinished();
	}

	// Moves the contents by the drag (pixels taken as the panel's local units, times scale) and builds momentum.
	public void Drag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !mShouldMove) return;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		if (dragEffect != DragEffect.None) mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}

	void LateUpdate()
	{
		if (repositionClipping) { repositionClipping = false; SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false); }
		if (dragEffect == DragEffect.None) { mMomentum = Vector3.zero; return; }
		if (mPressed || mMomentum.magnitude <= 0.0001f) { NGUIMath.SpringDampen(ref mMomentum, 9f, Time.deltaTime); return; }
		MoveRelative(NGUIMath.SpringDampen(ref mMomentum, 9f, Time.deltaTime));
		if (restrictWithinPanel && panel.clipping != UIDrawCall.Clipping.None) RestrictWithinBounds(false);
		if (mMomentum.magnitude <= 0.0001f) { mMomentum = Vector3.zero; if (onDragFinished != null) onDragFinished(); }
	}
}
