// Stand-in for UnityEngine's Resources, ScriptableObject and TextAsset: assets are blank placeholders made on first load.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path) => Load(path, null);
		// A prefab (GameObject, or a component asked of it) is an inactive template with nothing in it, outside every scene;
		// objects made from it add each component that code asks of them. Other assets are blank objects of the type asked.
		public static Object Load(string path, Type systemTypeInstance)
		{
			var type = systemTypeInstance == null || systemTypeInstance == typeof(Object) ? Guess(path) : systemTypeInstance;
			bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			string key = (prefab ? "" : type.FullName) + "|" + path, name = path.Substring(path.LastIndexOf('/') + 1);
			if (!_cache.TryGetValue(key, out var o) || !o)
				_cache[key] = o = prefab ? new GameObject(name, true) { _placeholder = true } : EngineDriver.Blank(type, name);
			return prefab && type != typeof(GameObject) ? ((GameObject)o).GetComponent(type) : o;
		}
		// Untyped loads: the asset kind follows the project's folder names (2D/Texture/..., .../Materials/..., Data/...).
		static Type Guess(string path)
		{
			var parts = path.Split('/');
			string kind = parts[0] == "Data" ? "TextAsset" : null;
			for (int i = 0; i < parts.Length - 1 && kind == null; i++)
				switch (parts[i])
				{
					case "Texture": case "Textures": kind = "Texture2D"; break;
					case "Material": case "Materials": kind = "Material"; break;
					case "Sound": case "Sounds": case "Audio": kind = "AudioClip"; break;
				}
			return (kind == null ? null : typeof(Object).Assembly.GetType("UnityEngine." + kind)) ?? typeof(GameObject);
		}
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1f };
		public static void UnloadAsset(Object assetToUnload) { }
		internal static void ClearCache() => _cache.Clear();
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			EngineDriver.RegisterScriptable(so);
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
	}

	public class TextAsset : Object
	{
		readonly string _text = "";
		public TextAsset() { }
		public TextAsset(string text) { _text = text ?? ""; }
		public string text => _text;
		public byte[] bytes => Encoding.UTF8.GetBytes(_text);
	}

}
