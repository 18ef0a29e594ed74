// Stand-in for NGUI 2.x's UIFont: text measuring and wrapping in font units (a narrow glyph is half as wide as a wide one, as CJK text is).
using System.Text;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None }

	static UIFont mDefault;
	Material mMat;

	public int size { get; set; } = 24;
	public Material material { get => mMat; set => mMat = value; }

	// The font a label uses when none is wired in.
	internal static UIFont defaultFont
	{
		get
		{
			if (mDefault == null) { GameObject go = new GameObject("_DefaultFont"); DontDestroyOnLoad(go); mDefault = go.AddComponent<UIFont>(); }
			return mDefault;
		}
	}

	// Width and height of the printed text in font units (one unit is one line high); the label's scale makes it pixels.
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle) => PrintedSize(text, encoding);

	internal static float GlyphWidth(char c) => c < 0x1100 || (c >= 0xFF61 && c <= 0xFF9F) ? 0.5f : 1f;

	internal static Vector2 PrintedSize(string text, bool encoding)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float x = 0f, maxX = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\n') { lines++; x = 0f; continue; }
			int n = encoding ? NGUITools.SymbolLength(text, i) : 0;
			if (n > 0) { i += n - 1; continue; }
			x += GlyphWidth(c);
			if (x > maxX) maxX = x;
		}
		return new Vector2(maxX, lines);
	}

	// Breaks lines wider than maxWidth (at the last space when the line has one, else between glyphs) and keeps at most maxLines (0: any).
	internal static string Wrap(string text, float maxWidth, int maxLines, bool encoding)
	{
		StringBuilder sb = new StringBuilder(text.Length + 8);
		int lines = 1, lineStart = 0, space = -1;
		float x = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\n')
			{
				if (maxLines > 0 && lines >= maxLines) break;
				sb.Append('\n'); lines++; x = 0f; lineStart = sb.Length; space = -1;
				continue;
			}
			int n = encoding ? NGUITools.SymbolLength(text, i) : 0;
			if (n > 0) { sb.Append(text, i, n); i += n - 1; continue; }
			float w = GlyphWidth(c);
			if (x + w > maxWidth && sb.Length > lineStart)
			{
				if (maxLines > 0 && lines >= maxLines) break;
				lines++;
				if (c == ' ') { sb.Append('\n'); lineStart = sb.Length; x = 0f; space = -1; continue; }
				if (space > lineStart)
				{
					sb[space] = '\n';
					lineStart = space + 1;
					x = PrintedSize(sb.ToString(lineStart, sb.Length - lineStart), encoding).x;
				}
				else { sb.Append('\n'); lineStart = sb.Length; x = 0f; }
				space = -1;
			}
			if (c == ' ') space = sb.Length;
			sb.Append(c);
			x += w;
		}
		return sb.ToString();
	}
}
