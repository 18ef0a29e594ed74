// Stand-in for UnityEngine's Texture and Texture2D: blank images that keep their size and settings; nothing is drawn.
namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0 }
	public enum TextureFormat { RGBA32 = 4 }

	public abstract class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }
	}
}
