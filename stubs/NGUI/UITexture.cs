// Stand-in for NGUI 2.x's UITexture: a widget showing a whole texture (mainTexture from UIWidget).
using UnityEngine;

public class UITexture : UIWidget
{
	// Scales the widget to the texture's pixel size.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}
