// NGUI colour codes put before a part of a label's text; "[-]" ends the part.
public static class NGUIFontColorTag
{
	public const string red = "[ff0000]";
	public const string green = "[00ff00]";
	public const string blue = "[0000ff]";
}
