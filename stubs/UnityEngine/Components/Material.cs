// Stand-in for UnityEngine's Material and Shader: properties kept in a dictionary; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A material keeps its properties in a keyed table, with a texture's offset and scale stored
	/// under its name plus "_Offset" or "_Scale"; copies and clones get their own table.
	/// </summary>
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		// Shaders are not compiled here: any name gives a shader of that name.
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		Material() { }	// a blank asset
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name;
			_props = new Dictionary<string, object>(source._props);
		}

		internal override void ResetClone() { base.ResetClone(); _props = new Dictionary<string, object>(_props); }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		T Get<T>(string key, T fallback) => _props.TryGetValue(key, out object v) ? (T)v : fallback;

		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) => Get(name + "_Offset", Vector2.zero);
		public void SetTextureScale(string name, Vector2 value) { _props[name + "_Scale"] = value; }
		public Vector2 GetTextureScale(string name) => Get(name + "_Scale", Vector2.one);
	}
}
