// Stand-in for NGUI 2.x's Localization: Get gives the text of a key from the loaded table, or the key itself when it has none.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour
{
	static Localization mInst;
	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	// The one instance, made (and kept across scenes) on first use.
	public static Localization instance
	{
		get
		{
			if (mInst == null) { GameObject go = new GameObject("_Localization"); DontDestroyOnLoad(go); go.AddComponent<Localization>(); }
			return mInst;
		}
	}

	void Awake() { if (mInst == null) { mInst = this; DontDestroyOnLoad(gameObject); } else Destroy(this); }
	void OnDestroy() { if (mInst == this) mInst = null; }

	// Reads "key = value" lines ("//" comments skipped, "\n" escapes turned into line breaks).
	public void Load(TextAsset asset)
	{
		mLanguage = asset.name;
		mDictionary = new Dictionary<string, string>();
		foreach (string line in asset.text.Split('\n'))
		{
			string l = line.Trim();
			int eq = l.IndexOf('=');
			if (l.StartsWith("//") || eq <= 0) continue;
			mDictionary[l.Substring(0, eq).Trim()] = l.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	public string Get(string key)
	{
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
