// Stand-in for NGUI 2.x's UITexture: a widget showing a whole texture (mainTexture from UIWidget) through its uvRect.
using UnityEngine;

public class UITexture : UIWidget
{
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Rect uvRect { get => mRect; set { if (mRect != value) { mRect = value; mChanged = true; } } }

	// Scales the widget to the texture's pixel size over uvRect.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width * mRect.width, tex.height * mRect.height, 1f);
		base.MakePixelPerfect();
	}
}
