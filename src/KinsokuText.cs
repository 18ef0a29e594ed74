// Line-break rules for wrapped CJK text: a punctuation mark or closing bracket may not begin a line.
public static class KinsokuText
{
	const string NoLineStart = "、。，．,.！？!?）)」』】〕〉》ー…・：；:;～";

	// The wrapped text with each mark that begins a line moved to the end of the line before it.
	public static string ReProcessText(this string text)
	{
		if (string.IsNullOrEmpty(text)) return text;
		string[] lines = text.Split('\n');
		for (int i = 1; i < lines.Length; i++)
		{
			while (lines[i].Length > 0 && lines[i - 1].Length > 0 && NoLineStart.IndexOf(lines[i][0]) >= 0)
			{
				lines[i - 1] += lines[i][0];
				lines[i] = lines[i].Substring(1);
			}
		}
		return string.Join("\n", lines);
	}
}
