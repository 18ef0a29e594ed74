// Stand-in for NGUI 2.x's UISprite and UISlicedSprite: a widget naming the sprite it shows (there is no atlas, so its size stays as set).
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled }

	string mSpriteName;
	Type mType = Type.Simple;

	public string spriteName { get => mSpriteName; set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } } }
	public virtual Type type { get => mType; set { if (mType != value) { mType = value; mChanged = true; } } }
}

public class UISlicedSprite : UISprite
{
	public override Type type { get => Type.Sliced; }
}
