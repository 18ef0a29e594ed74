// Extensions of string used by the panels.
public static class StringExtensions
{
	// The Korean particle to put after the word: withFinal when its last syllable ends in a consonant
	// (or is not hangul), else withoutFinal (e.g. "을" / "를").
	public static string GetJosa(this string word, string withFinal, string withoutFinal)
	{
		if (string.IsNullOrEmpty(word)) return withFinal;
		char c = word[word.Length - 1];
		if (c < 0xAC00 || c > 0xD7A3) return withFinal;
		return (c - 0xAC00) % 28 != 0 ? withFinal : withoutFinal;
	}
}
