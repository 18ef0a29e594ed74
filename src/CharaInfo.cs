using UnityEngine;

// The card detail (prefab "2D/Prefab/Party/UI_Root_CharaInfo"): the card's status and, opened from the party,
// the member's supporter (SupporterInfoController, its detail window SupporterDetailController); opened from the
// supporter screen, the card's own ability as a supporter (SupportAbilityController). Exit sends the sequence
// "OnClickExit", the map button "OnClickMap".
public class CharaInfo : MonoBehaviour
{
	// The side menu: the party's, or the ability list's of the supporter screen.
	public enum SideMenuType
	{
		Party,
		Ability,
	}

	public UILabel _txtName;
	public UILabel _txtLv;
	public UILabel _txtStatus;
	public UILabel _txtHome;
	public UIButton _btnExit;
	public UIButton _btnMap;
	public SupporterInfoController _supporterInfo;
	public SupporterDetailController _supporterDetail;
	public SupportAbilityController _supportAbility;

	GameObject _seqObj;
	SideMenuType _menuType;
	CardInfo _card;
	CardInfo _supporter;

	public void Initialize(Camera camera, GameObject seqObj, SideMenuType menuType)
	{
		_seqObj = seqObj;
		_menuType = menuType;
		UIEventListener.Get(_btnExit.gameObject).onClick = go => Exit();
		UIEventListener.Get(_btnMap.gameObject).onClick = go => _seqObj.SendMessage("OnClickMap");
	}

	// supporter: the member's supporter, shown in the party's menu.
	public void Show(CardInfo card, SideMenuType menuType, CardInfo supporter)
	{
		_card = card;
		_menuType = menuType;
		_supporter = supporter;
		Hide(false);
		if (_supporterDetail.IsWindowOpen()) _supporterDetail.Toggle();

		charaParameter param = card.type == CardType.Chara ? DataManager.chara.get(card.ID) : null;
		_txtName.text = param == null ? string.Empty : (param.cid == charaParameter.HERO_CID || param.cid == charaParameter.HERO_CID_2 ? DataManager.user.player.heroName : param.name);
		_txtLv.text = "Lv." + card.LevelPerMaxText(false);
		_txtStatus.text = "HP " + card.HP + "  ATK " + card.ATK + (param == null ? string.Empty : "  COST " + param.cost);
		_txtHome.text = param == null ? string.Empty : DataManager.home.GetName(param.home);

		float height = _supporterInfo.Initialize(menuType == SideMenuType.Party ? supporter : null, param == null ? -1 : param.jobtype);
		bool ability = menuType == SideMenuType.Ability && param != null && param.skillid != null && param.skillid.Length > 1;
		_supportAbility.Init(ability, param);
		if (!ability) return;
		_supportAbility.transform.localPosition = new Vector3(0f, -height, 0f);
		skillParameter skill = DataManager.skill.get(param.skillid[1]);
		_supportAbility._labelAbilityName.text = skill == null ? string.Empty : skill.name;
		float atk, hp;
		PartyManager.GetSupParaUpRate(card, false, out atk, out hp);
		_supportAbility._labelAtk.text = "+" + (int)atk + "%";
		_supportAbility._labelHP.text = "+" + (int)hp + "%";
	}

	public void Hide(bool hide)
	{
		gameObject.SetActive(!hide);
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}

	// Back in the detail after a failed save: the card is shown again from its data, the supporter window closed.
	public void ResetStaticData()
	{
		if (_card != null) Show(_card, _menuType, _supporter);
	}

	// The supporter's detail window; a second tap closes it.
	public void OpenSupporterDetail(CardInfo supporter)
	{
		if (_supporterDetail.IsWindowOpen()) { _supporterDetail.Toggle(); return; }
		charaParameter baseParam = DataManager.chara.get(_card.ID);
		_supporterDetail.Initialize(supporter, DataManager.chara.get(supporter.ID), baseParam.home, baseParam.jobtype);
		_supporterDetail.BringIn();
	}

	void Exit()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Hide(true);
		_seqObj.SendMessage("OnClickExit");
	}
}
