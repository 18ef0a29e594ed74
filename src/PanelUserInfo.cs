using UnityEngine;

// The home's status header: the player's name, rank (level), AP and soul stones, following the user's data.
public class PanelUserInfo : MonoBehaviour
{
	UILabel _name, _rank, _ap, _stone;

	void Awake()
	{
		_name = AddLabel("Label_Name", 0f);
		_rank = AddLabel("Label_Rank", 200f);
		_ap = AddLabel("Label_AP", 350f);
		_stone = AddLabel("Label_Stone", 550f);
	}

	UILabel AddLabel(string name, float x)
	{
		UILabel label = NGUITools.AddChild(gameObject).AddComponent<UILabel>();
		label.name = name;
		label.transform.localPosition = new Vector3(x, 0f, 0f);
		return label;
	}

	void Update()
	{
		PlayerInfo p = DataManager.user.player;
		_name.text = p.name;
		_rank.text = "Rank " + p.lv;
		_ap.text = "AP " + p.staminaNow + "/" + p.staminaMax;
		_stone.text = "Stone " + p.soulStone;
	}
}
