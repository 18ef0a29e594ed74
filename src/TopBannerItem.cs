using UnityEngine;

// A home banner with its own picture (prefab "2D/Prefab/Map/TopBanner_SimpleTex"): the blank banner until the
// picture named by the banner is loaded, with the picture's name; a tap sends SelectBanner(info) to the home.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class TopBannerItem : MonoBehaviour
{
	public UITexture _texture;
	public UILabel _name;

	GameObject _target;
	BannerInfo _info;
	bool _loaded = true;

	public void Initialize(GameObject target, Texture2D dummyTex, BannerInfo info)
	{
		_target = target;
		_info = info;
		_texture.mainTexture = dummyTex;
		_name.text = info.name;
		_loaded = string.IsNullOrEmpty(info.name);
		if (!_loaded) AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Banner", info.name);
	}

	void Update()
	{
		if (_loaded) return;
		Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _info.name) as Texture2D;
		if (tex == null) return;
		_texture.mainTexture = tex;
		_loaded = true;
	}

	void OnClick()
	{
		_target.SendMessage("SelectBanner", _info);
	}
}
