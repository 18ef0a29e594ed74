// Fills the placeholders {0}, {1}, ... of a text with the given strings.
public static class StrFormat
{
	public static string Replace(string format, params string[] args)
	{
		if (format == null) return string.Empty;
		for (int i = 0; args != null && i < args.Length; i++) format = format.Replace("{" + i + "}", args[i]);
		return format;
	}
}
