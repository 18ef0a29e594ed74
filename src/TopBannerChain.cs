using UnityEngine;

// A home banner of a chain or side-story quest (prefab "2D/Prefab/Map/TopBanner_Common"): the quest's name and where
// it is; a tap sends SelectBanner(info) to the home.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class TopBannerChain : MonoBehaviour
{
	public UILabel _questName;
	public UILabel _placeName;

	GameObject _target;
	BannerInfo _info;

	public void Initialize(GameObject target, BannerInfo info)
	{
		_target = target;
		_info = info;
		QuestDigest quest = DataManager.quest.findDigest(info.quest_id);
		daAreaInfo area = DataManager.map.getAreaInfo(info.area_id);
		daPlaceInfo place = area == null ? null : area.getPlace(info.place_id);
		_questName.text = quest == null ? string.Empty : quest.name;
		_placeName.text = place == null ? string.Empty : area.name + " / " + place.name;
	}

	void OnClick()
	{
		_target.SendMessage("SelectBanner", _info);
	}
}
