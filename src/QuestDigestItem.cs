using UnityEngine;

// A quest icon of PanelQuestDigest's list: the icon once it is loaded (dimmed for an episode not owned), the story
// number and the quest's name. A tap keeps the icon for the party check and sends SelectQuest(item) up to the owner.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class QuestDigestItem : MonoBehaviour
{
	public UITexture _icon;
	public UILabel _number;
	public UILabel _questName;

	MapTextureManager _texManager;
	string _iconName;
	bool _iconSet = true;

	public void Initialize(MapTextureManager texManager, string iconName, bool isBuyEpisode, int episodeIndex, int episodeStep)
	{
		_texManager = texManager;
		_iconName = iconName;
		_iconSet = false;
		_icon.mainTexture = texManager.GetDummyIconTex();
		_icon.color = isBuyEpisode ? Color.white : Color.gray;
		_number.text = episodeIndex >= 0 ? episodeIndex + "-" + episodeStep : string.Empty;
	}

	public void SetQuestName(string name)
	{
		_questName.text = name;
	}

	public void DestroyItem()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	void Update()
	{
		if (_iconSet) return;
		Texture2D tex = _texManager.GetIconTexture(_iconName);
		if (tex == null) return;
		_icon.mainTexture = tex;
		_iconSet = true;
	}

	void OnClick()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_texManager.SetSelectedQuestIcon(_icon.mainTexture as Texture2D);
		SendMessageUpwards("SelectQuest", gameObject);
	}
}
