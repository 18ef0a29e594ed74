using System.Collections.Generic;
using UnityEngine;

// The map's icon textures: quest type icons and character icons by id (negative ids are the type icons), the
// quest icons that the server delivers by name ("Town" files), all loaded through the AssetBundleManager; and
// the icon of the quest last chosen, for the party check.
public class MapTextureManager
{
	public static readonly int _iconIdMain = -1;
	public static readonly int _iconIdSide = -2;
	public static readonly int _iconIdChain = -3;
	public static readonly int _iconIdSpQuest = -4;
	public static readonly int _iconIdEvent = -5;
	public static readonly int _iconIdChallenge = -6;
	public static readonly int _iconIdFree = -7;
	public static readonly int _iconIdLimit = -8;
	public static readonly int _iconIdCasino = -9;

	static readonly string[] _typeIconNames = {
		"QI_main01", "QI_side01", "QI_chain01", "QI_sp01", "QI_event01", "QI_challenge01", "QI_free01", "QI_limit01", "QI_casino01",
	};

	Texture2D _dummyIconTex;
	Texture2D _selectedQuestIcon;

	// The texture name of an icon id: a type icon, or the icon of the character cid.
	public static string GetIconTexNameImpl(int id)
	{
		return id < 0 ? _typeIconNames[-id - 1] : string.Format("cha_2d_icon_{0:D5}", id);
	}

	public string GetIconTexName(int id)
	{
		return GetIconTexNameImpl(id);
	}

	// Loads the icons of the ids and the server's quest icons of the names.
	public void CreateIconTextures(List<int> iconIds, List<string> texNames)
	{
		AssetBundleManager abm = AssetBundleManager.Get();
		foreach (int id in iconIds) abm.LoadRequest(typeof(Texture2D), id < 0 ? "Bundle/QuestIcon" : "Bundle/Card_Icon", GetIconTexNameImpl(id));
		foreach (string name in texNames) abm.LoadRequest(typeof(Texture2D), "Town", name);
	}

	// The icon once it is loaded, else null.
	public Texture2D GetIconTexture(string name)
	{
		return AssetBundleManager.Get().GetObject(typeof(Texture2D), name) as Texture2D;
	}

	public Texture2D GetDummyIconTex()
	{
		if (_dummyIconTex == null) _dummyIconTex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		return _dummyIconTex;
	}

	public void SetSelectedQuestIcon(Texture2D tex)
	{
		_selectedQuestIcon = tex;
	}

	public Texture2D GetSelectedQuestIcon()
	{
		return _selectedQuestIcon;
	}
}
