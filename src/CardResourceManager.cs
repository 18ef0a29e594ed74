using System.Collections.Generic;
using UnityEngine;

// Keeps the card art (tanzaku textures "cha_2d_tanz_NNNNN") that the card lists load, in load order, so that
// a scrolling list can drop the oldest ones.
public class CardResourceManager : MonoBehaviour
{
	const string TanzPath = "2D/Texture/Tanzaku/";

	readonly List<string> _order = new List<string>();
	readonly Dictionary<string, Texture2D> _textures = new Dictionary<string, Texture2D>();
	Texture2D _dummyTanz;

	public void LoadTanzakuTexture(string texName)
	{
		if (_textures.ContainsKey(texName)) return;
		_textures[texName] = Resources.Load(TanzPath + texName) as Texture2D;
		_order.Add(texName);
	}

	public bool IsExist(string texName)
	{
		return _textures.ContainsKey(texName);
	}

	// The loaded texture, or null while it is not loaded.
	public Texture2D GetTexture(string texName)
	{
		Texture2D tex;
		return _textures.TryGetValue(texName, out tex) ? tex : null;
	}

	// Shown while a card's own art loads.
	public Texture2D GetDummyTanzTex()
	{
		if (_dummyTanz == null) _dummyTanz = Resources.Load(TanzPath + "cha_2d_tanz_Blank") as Texture2D;
		return _dummyTanz;
	}

	// Keeps the keepNum textures loaded last (all: none), dropping the older ones.
	public void UnloadResouces(int keepNum, bool all)
	{
		int drop = all ? _order.Count : _order.Count - keepNum;
		for (int i = 0; i < drop; i++)
		{
			Resources.UnloadAsset(_textures[_order[i]]);
			_textures.Remove(_order[i]);
		}
		if (drop > 0) _order.RemoveRange(0, drop);
	}
}
