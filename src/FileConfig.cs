using System;
using System.Collections.Generic;
using System.IO;

// A settings file of key=value lines (server.ini: host=http://127.0.0.1:PORT). It is read from the path in
// GAME_SERVER_INI, else from the working directory, else from beside the game assembly.
public class FileConfig
{
	Dictionary<string, string> _values = new Dictionary<string, string>();

	public FileConfig(string fileName)
	{
		string path = Environment.GetEnvironmentVariable("GAME_SERVER_INI");
		if (string.IsNullOrEmpty(path) || !File.Exists(path)) path = Path.GetFullPath(fileName);
		if (!File.Exists(path)) path = Path.Combine(AppContext.BaseDirectory, fileName);
		if (!File.Exists(path))
		{
			DebugUtils.LogError("FileConfig: " + fileName + " not found");
			return;
		}
		foreach (string line in File.ReadAllLines(path))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.TrimStart().StartsWith("#")) continue;
			_values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
		}
	}

	// The value of key, or an empty string.
	public string Get(string key)
	{
		string v;
		return _values.TryGetValue(key, out v) ? v : string.Empty;
	}
}
