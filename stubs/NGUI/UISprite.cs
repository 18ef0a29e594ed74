// Stand-in for NGUI 2.x's UISprite and UISlicedSprite: a widget naming the sprite it shows (there is no atlas, so its size stays as set).
using UnityEngine;

public class UISprite : UIWidget
{
	string mSpriteName;

	public string spriteName { get => mSpriteName; set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } } }
}

public class UISlicedSprite : UISprite
{
}
