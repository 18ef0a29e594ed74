// Stand-in for NGUI 2.x's UIWidget: base of the drawn elements, keeping colour, alpha, depth, pivot, material and texture (nothing is drawn).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mDepth;
	protected Material mMat;
	protected Texture mTex;
	// Set by every change; a label re-processes its text when it is set.
	protected bool mChanged = true;
	Transform mTrans;

	public Color color { get => mColor; set { if (mColor != value) { mColor = value; mChanged = true; } } }
	public float alpha { get => mColor.a; set { Color c = mColor; c.a = value; color = c; } }
	public int depth { get => mDepth; set { if (mDepth != value) { mDepth = value; mChanged = true; } } }
	public Vector2 pivotOffset => NGUIMath.GetPivotOffset(mPivot);
	public Transform cachedTransform => mTrans ?? (mTrans = transform);
	public GameObject cachedGameObject => gameObject;
	public virtual Material material { get => mMat; set { if (mMat != value) { mMat = value; mChanged = true; } } }
	public virtual Texture mainTexture
	{
		get { if (mTex != null) return mTex; Material m = material; return m != null ? m.mainTexture : null; }
		set { if (mTex != value) { mTex = value; mChanged = true; } }
	}
	// Size in the widget's own units; the transform's scale turns it into pixels (NGUI 2.x).
	public virtual Vector2 relativeSize => Vector2.one;

	public void MarkAsChangedLite() { mChanged = true; }

	// Whole-pixel scale and position (the half pixel of an odd size on a centred axis as NGUI keeps it).
	public virtual void MakePixelPerfect()
	{
		Transform t = cachedTransform;
		Vector3 scale = t.localScale;
		int w = Mathf.RoundToInt(scale.x), h = Mathf.RoundToInt(scale.y);
		scale.x = w; scale.y = h; scale.z = 1f;
		Vector3 pos = t.localPosition;
		pos.x = Mathf.RoundToInt(pos.x); pos.y = Mathf.RoundToInt(pos.y); pos.z = Mathf.RoundToInt(pos.z);
		if (w % 2 == 1 && (mPivot == Pivot.Top || mPivot == Pivot.Center || mPivot == Pivot.Bottom)) pos.x += 0.5f;
		if (h % 2 == 1 && (mPivot == Pivot.Left || mPivot == Pivot.Center || mPivot == Pivot.Right)) pos.y += 0.5f;
		t.localPosition = pos;
		t.localScale = scale;
	}
}
