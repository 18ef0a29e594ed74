// Stand-in for the game server's request: the API path, its query (keys may repeat) and the posted form.
using System.Collections.Generic;

namespace GameServer
{
	public class Request
	{
		public string Path;
		public readonly Dictionary<string, List<string>> Query = new Dictionary<string, List<string>>();
		public readonly Dictionary<string, string> Form = new Dictionary<string, string>();

		public string Get(string key)
		{
			if (Query.TryGetValue(key, out var l)) return l[0];
			return Form.TryGetValue(key, out var v) ? v : null;
		}

		public static void ParsePairs(string text, System.Action<string, string> add)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (var part in text.TrimStart('?').Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string k = eq < 0 ? part : part.Substring(0, eq), v = eq < 0 ? "" : part.Substring(eq + 1);
				add(Unescape(k), Unescape(v));
			}
		}
		static string Unescape(string s) => System.Uri.UnescapeDataString(s.Replace('+', ' '));
	}
}
