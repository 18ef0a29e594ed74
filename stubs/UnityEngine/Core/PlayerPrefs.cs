// Stand-in for UnityEngine's PlayerPrefs: typed keys kept in PlayerPrefs.json in the documents folder, loaded lazily, written on each change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Int { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Float { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> String { get; set; } = new Dictionary<string, string>();
		}
		static Store _store;
		static string FilePath => Path.Combine(EngineDriver.DocumentsPath, "PlayerPrefs.json");
		static Store S
		{
			get
			{
				if (_store == null)
				{
					try { _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : null; }
					catch (JsonException e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
					_store ??= new Store();
				}
				return _store;
			}
		}
		internal static void ClearCache() => _store = null;

		/// <summary>
		/// The file is rewritten on every set, and DeleteKey rewrites it whenever it removes
		/// something, whereas Unity keeps changes in memory until Save is called or the application
		/// quits.
		/// </summary>
		static void Set<T>(Dictionary<string, T> into, string key, T value) { DeleteKey(key); into[key] = value; Save(); }
		public static void SetInt(string key, int value) => Set(S.Int, key, value);
		public static int GetInt(string key, int defaultValue = 0) => S.Int.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => S.Float.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => S.Int.ContainsKey(key) || S.Float.ContainsKey(key) || S.String.ContainsKey(key);
		public static void DeleteKey(string key) { var s = S; if (s.Int.Remove(key) | s.Float.Remove(key) | s.String.Remove(key)) Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
	}
}
