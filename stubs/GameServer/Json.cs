// Stand-in for the game server's JSON layer: System.Text.Json read into Dictionary/List/long/double/string/bool.
using System.Collections.Generic;
using System.Text.Json;

namespace GameServer
{
	public static class Json
	{
		public static object Parse(string text) { using var doc = JsonDocument.Parse(text); return Conv(doc.RootElement); }

		static object Conv(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var d = new Dictionary<string, object>();
					foreach (var p in e.EnumerateObject()) d[p.Name] = Conv(p.Value);
					return d;
				case JsonValueKind.Array:
					var l = new List<object>();
					foreach (var x in e.EnumerateArray()) l.Add(Conv(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Write(object o) => JsonSerializer.Serialize(o);
	}
}
