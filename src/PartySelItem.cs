/*
 * Builds one party's row from the player's saved form. Setup reads the main and sub slots into
 * _members, sums their cost plus the supporters' cost, and fills the labels; the helper is only
 * named, never counted. IsLimitEntryOK checks _members and _cost against the quest's limit.
 * SetCharaIcon puts a blank icon in for each member and requests the real icons, which Update
 * swaps in as they load, so SetCharaIcon must come after Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

// One party of the party check before a quest (prefab "2D/Prefab/Map/PartySelItem"): its members with their icons,
// its cost and the helper; whether it meets the quest's entry limit.
public class PartySelItem : MonoBehaviour
{
	public UILabel _txtPartyName;
	public UILabel _txtMembers;
	public UILabel _txtCost;
	public UILabel _txtHelper;
	public UIGrid _gridIcons;

	readonly List<CardInfo> _members = new List<CardInfo>();
	readonly List<UITexture> _icons = new List<UITexture>();
	int _partyIdx;
	int _cost;
	LimitBattleData _limit;

	public void Initialize(MapTextureManager texManager, int partyIdx, FixedHelperData helper, LimitBattleData limit)
	{
		// Both overloads reduce the helper to a CardInfo or null, so Setup treats fixed and friend
		// helpers alike.
		Setup(partyIdx, helper == null ? null : helper.makeCardInfo(), limit);
	}

	public void Initialize(MapTextureManager texManager, int partyIdx, FriendInfo helper, LimitBattleData limit)
	{
		Setup(partyIdx, helper == null ? null : helper.card, limit);
	}

	void Setup(int partyIdx, CardInfo helper, LimitBattleData limit)
	{
		_partyIdx = partyIdx;
		_limit = limit;
		_members.Clear();
		_cost = 0;
		PartyForm form = DataManager.user.player.GetPartyForm(partyIdx);
		var names = new List<string>();
		foreach (long[] slots in new[] { form.mainForm, form.subForm })
			foreach (long idx in slots)
			{
				// Slots below 0 are empty and unknown cards are skipped; a card with no chara
				// parameter still joins _members but adds no cost or name.
				CardInfo card = idx < 0 ? null : DataManager.user.player.GetCardInfoByIndex(idx);
				if (card == null) continue;
				_members.Add(card);
				charaParameter param = DataManager.chara.get(card.ID);
				if (param != null) { _cost += param.cost; names.Add(param.name); }
			}
		// Supporters add their sup_cost to the same total but never join _members, so the job and
		// rarity checks see only main and sub members.
		foreach (long idx in form.supMainForm) AddSupCost(idx);
		foreach (long idx in form.supSubForm) AddSupCost(idx);
		_txtPartyName.text = "Party " + PartyManager._noStr[partyIdx];
		_txtMembers.text = string.Join(" / ", names);
		_txtCost.text = "COST " + _cost + "/" + DataManager.user.player.costMax;
		charaParameter hp = helper == null ? null : DataManager.chara.get(helper.ID);
		_txtHelper.text = hp == null ? string.Empty : "Helper " + hp.name + " Lv." + helper.lv;
	}

	void AddSupCost(long idx)
	{
		CardInfo sup = idx > 0 ? DataManager.user.player.GetCardInfoByIndex(idx) : null;
		charaParameter param = sup == null ? null : DataManager.chara.get(sup.ID);
		if (param != null) _cost += param.sup_cost;
	}

	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	// The party may enter the quest: within its cost cap, only of its jobs, or all of its rarity (equal, at least
	// or at most).
	public bool IsLimitEntryOK()
	{
		if (_limit == null || _limit.param == null) return true;
		LimitBattleData.LimitParam p = _limit.param;
		// The cost limit uses the whole total: members at 30 plus supporters at 8 against a border
		// of 40 pass.
		if (_limit.category == LimitBattleType.cost) return _cost <= p.border;
		foreach (CardInfo card in _members)
		{
			charaParameter param = DataManager.chara.get(card.ID);
			if (param == null) continue;
			// A job limit with no enable_jobs list rejects every party that has a member with a
			// parameter.
			if (_limit.category == LimitBattleType.job && (p.enable_jobs == null || System.Array.IndexOf(p.enable_jobs, param.jobtype) < 0)) return false;
			if (_limit.category == LimitBattleType.rarity)
			{
				// For example, under with rarity 4 rejects a party holding a rarity 5 member.
				if (p.compare == LimitParamType.equal && param.rarity != p.rarity) return false;
				if (p.compare == LimitParamType.under && param.rarity > p.rarity) return false;
				if (p.compare == LimitParamType.over && param.rarity < p.rarity) return false;
			}
		}
		return true;
	}

	// Asks for the members' icons; they are put in as they come (Update).
	public void SetCharaIcon()
	{
		Texture2D blank = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		for (int i = 0; i < _members.Count; i++)
		{
			// Icons are kept across calls, and one is added only when the list is exactly one
			// short, so icon i stays paired with member i.
			if (i == _icons.Count)
			{
				GameObject obj = NGUITools.AddChild(_gridIcons.gameObject);
				obj.name = "Icon_" + i;
				_icons.Add(obj.AddComponent<UITexture>());
			}
			_icons[i].mainTexture = blank;
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", MapTextureManager.GetIconTexNameImpl(_members[i].ID));
		}
		_gridIcons.Reposition();
	}

	void Update()
	{
		for (int i = 0; i < _icons.Count && i < _members.Count; i++)
		{
			string texName = MapTextureManager.GetIconTexNameImpl(_members[i].ID);
			// Until a texture named after the member's icon is set, the bundle is polled again
			// each frame.
			if (_icons[i].mainTexture != null && _icons[i].mainTexture.name == texName) continue;
			Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), texName) as Texture2D;
			if (tex != null) _icons[i].mainTexture = tex;
		}
	}
}
