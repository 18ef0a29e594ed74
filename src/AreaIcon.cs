using UnityEngine;

// An area's icon on the home world map (prefab "2D/Prefab/Map/AreaIcon"): its name, a "NEXT" mark on the area of the
// next main story; a tap sends SelectArea(icon) to the map.
[RequireComponent(typeof(UIButton), typeof(BoxCollider))]
public class AreaIcon : MonoBehaviour
{
	public UILabel _areaName;
	public UILabel _nextMark;

	GameObject _target;

	public void Initialize(GameObject target, daAreaInfo areaInfo)
	{
		_target = target;
		_areaName.text = areaInfo.name;
		_nextMark.text = "NEXT";
		_nextMark.gameObject.SetActive(false);
	}

	public void SetNextIcon()
	{
		_nextMark.gameObject.SetActive(true);
	}

	public void Destroy()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	void OnClick()
	{
		_target.SendMessage("SelectArea", gameObject);
	}
}
