// Stand-in for the game server's master set: data/master/<name>.json per table, data/game.json (GAME_DATA),
// data/battles.json (the battle of each quest) and the files under data/files/ that the client downloads.
using System.Collections.Generic;
using System.IO;

namespace GameServer
{
	public class MasterData
	{
		public readonly Dictionary<string, Dictionary<string, object>> Tables = new Dictionary<string, Dictionary<string, object>>();
		public readonly Dictionary<string, object> Game;		// global, version, expup, raid, cover
		public readonly Dictionary<string, object> Battles;		// quest id -> battle info with its enemy sets
		public readonly string FilesDir;

		public MasterData(string dir)
		{
			foreach (var f in Directory.GetFiles(Path.Combine(dir, "master"), "*.json"))
				Tables[Path.GetFileNameWithoutExtension(f)] = Load(f);
			Game = Load(Path.Combine(dir, "game.json"));
			Battles = Load(Path.Combine(dir, "battles.json"));
			FilesDir = Path.Combine(dir, "files");
		}

		static Dictionary<string, object> Load(string path) => (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));

		// The downloadable files by folder: {"Town":["QI_000004"], ...}; under sub only that folder.
		public Dictionary<string, object> Files(string sub = null)
		{
			var d = new Dictionary<string, object>();
			if (!Directory.Exists(FilesDir)) return d;
			foreach (var folder in Directory.GetDirectories(FilesDir))
			{
				string name = Path.GetFileName(folder);
				if (sub != null && name != sub) continue;
				var l = new List<object>();
				foreach (var f in Directory.GetFiles(folder)) l.Add(Path.GetFileName(f));
				l.Sort((a, b) => string.CompareOrdinal((string)a, (string)b));
				d[name] = l;
			}
			return d;
		}

		// The bytes of "folder/name", or null when it is not a file of the list.
		public byte[] ReadFile(string path)
		{
			string[] p = (path ?? "").Split('/');
			bool listed = p.Length == 2 && Files(p[0]).TryGetValue(p[0], out var names) && ((List<object>)names).Contains(p[1]);
			return listed ? File.ReadAllBytes(Path.Combine(FilesDir, path)) : null;
		}
	}
}
