using System;
using System.Collections.Generic;
using UnityEngine;

// Loads assets out of the downloaded bundles by name, on one object kept across scenes: a request is loaded on a
// later frame (the asset of bundle/name through Resources), then GetObject hands it out until it is released.
public class AssetBundleManager : MonoBehaviour
{
	public enum ePriority { High, Normal, Low }

	class Entry
	{
		public Type type;
		public string bundle, name;
		public int frame;		// the frame of the request
		public bool isStatic;	// kept across scenes until ReleaseStaticWithIgnoreList
		public UnityEngine.Object obj;	// null while loading
	}

	static AssetBundleManager _inst;
	readonly List<Entry> _entries = new List<Entry>();

	public static AssetBundleManager Get()
	{
		if (_inst == null)
		{
			GameObject go = new GameObject("AssetBundleManager");
			DontDestroyOnLoad(go);
			_inst = go.AddComponent<AssetBundleManager>();
		}
		return _inst;
	}

	// Asks for the asset name of the bundle; a request for one already asked for is ignored. All load in one go here,
	// so the priority changes nothing. A non-static asset is left to its owner's ReleaseObject; loadNow loads it at once.
	public void LoadRequest(Type type, string bundle, string name, ePriority priority = ePriority.Normal, bool isStatic = true, bool loadNow = false)
	{
		if (Find(type, name, null) != null) return;
		Entry e = new Entry { type = type, bundle = bundle, name = name, frame = Time.frameCount, isStatic = isStatic };
		if (loadNow) e.obj = Resources.Load(bundle + "/" + name, type);
		_entries.Add(e);
	}

	// Forgets every static asset except those whose "bundle/name" is in ignore.
	public void ReleaseStaticWithIgnoreList(List<string> ignore)
	{
		_entries.RemoveAll(e => e.isStatic && !ignore.Contains(e.bundle + "/" + e.name));
	}

	// The loaded asset, or null while it loads or when it was not asked for (in that bundle, when one is named).
	public UnityEngine.Object GetObject(Type type, string name, string bundle = null)
	{
		Entry e = Find(type, name, bundle);
		return e == null ? null : e.obj;
	}

	// The requests still loading.
	public int GetLoadRequestNum()
	{
		return _entries.FindAll(e => e.obj == null).Count;
	}

	// Forgets an asset; unload also drops it from memory.
	public void ReleaseObject(string bundle, string name, bool unload)
	{
		_entries.RemoveAll(e => {
			if (e.bundle != bundle || e.name != name) return false;
			if (unload && e.obj != null) Resources.UnloadAsset(e.obj);
			return true;
		});
	}

	Entry Find(Type type, string name, string bundle)
	{
		return _entries.Find(e => e.name == name && type.IsAssignableFrom(e.type) && (bundle == null || e.bundle == bundle));
	}

	// Requests of earlier frames are loaded.
	void Update()
	{
		foreach (Entry e in _entries)
			if (e.obj == null && e.frame < Time.frameCount) e.obj = Resources.Load(e.bundle + "/" + e.name, e.type);
	}
}
