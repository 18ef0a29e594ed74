// Stand-in for NGUI 2.x's UIPanel (alpha, clipping and its clip range) and UIDrawCall's clipping modes.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = Vector4.zero;
	Vector2 mClipSoftness = new Vector2(40f, 40f);

	public float alpha { get => mAlpha; set => mAlpha = Mathf.Clamp01(value); }
	public UIDrawCall.Clipping clipping { get => mClipping; set => mClipping = value; }
	// Centre x, y and size z (width), w (height) of the clipped area in the panel's local space.
	public Vector4 clipRange { get => mClipRange; set => mClipRange = value; }
	public Vector2 clipSoftness { get => mClipSoftness; set => mClipSoftness = value; }

	// Offset that brings the min..max rectangle inside the clip area (less the soft edge).
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float hx = mClipRange.z * 0.5f, hy = mClipRange.w * 0.5f;
		Vector2 minArea = new Vector2(mClipRange.x - hx, mClipRange.y - hy), maxArea = new Vector2(mClipRange.x + hx, mClipRange.y + hy);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea += mClipSoftness;
			maxArea -= mClipSoftness;
		}
		return NGUIMath.ConstrainRect(min, max, minArea, maxArea);
	}
}

public static class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}
