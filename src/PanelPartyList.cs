using System.Collections.Generic;
using UnityEngine;

// The party being edited: four main and two sub slots (CardListItem "PartySlot_0".."PartySlot_5"). A tap on a
// slot makes it the change target and opens the card list (SeqParty.ChangePartyMember); its supporter button
// opens the supporter screen (SeqParty.SelectSupporter); its info button the card detail.
public class PanelPartyList : MonoBehaviour
{
	const int MainNum = 4, SlotNum = 6;

	public UIGrid _gridSlots;
	public UILabel _txtMainParty;
	public UIButton _btnSetMain;
	public CardResourceManager _resourceManager;

	readonly CardListItem[] _slots = new CardListItem[SlotNum];
	GameObject _seqObj;
	PartyManager _partyManager;
	int _partyIdx;

	void Awake()
	{
		UIEventListener.Get(_btnSetMain.gameObject).onClick += go => SetMainParty();
	}

	public void InitPartyList(GameObject seqObj, PartyManager partyManager)
	{
		_seqObj = seqObj;
		_partyManager = partyManager;
	}

	public void CreatePartyList(int partyIdx)
	{
		_partyIdx = partyIdx;
		List<PartyManager.MemberData> mains = _partyManager.GetPartyMember(partyIdx);
		List<PartyManager.MemberData> subs = _partyManager.GetSubMember(partyIdx);
		bool isMain = partyIdx == _partyManager.MainPartyIdx;
		GameObject prefab = null;
		for (int i = 0; i < SlotNum; i++)
		{
			if (_slots[i] == null)
			{
				if (prefab == null) prefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
				GameObject obj = NGUITools.AddChild(_gridSlots.gameObject, prefab);
				obj.name = "PartySlot_" + i;
				_slots[i] = obj.GetComponent<CardListItem>();
			}
			// An empty slot is a member without a card, of the slot's type.
			PartyManager.CharacterType type = i < MainNum ? PartyManager.CharacterType.Party : PartyManager.CharacterType.Sub;
			List<PartyManager.MemberData> list = i < MainNum ? mains : subs;
			int n = i < MainNum ? i : i - MainNum;
			PartyManager.MemberData data = list != null && n < list.Count ? list[n] : new PartyManager.MemberData(null, type, -1);
			_slots[i].Initialize(_resourceManager, gameObject, data, false);
			_slots[i].SetPartyTag(type, i, isMain);
			_slots[i].SetSupporterBtn(true);
			_slots[i].SetCardTex(true);
		}
		_gridSlots.Reposition();
		SetMainPartyTagState();
	}

	public void BringIn()
	{
		Hide(false);
	}

	public void Dismiss()
	{
		Hide(true);
	}

	public void Hide(bool hide)
	{
		gameObject.SetActive(!hide);
		if (!hide) foreach (CardListItem slot in _slots) if (slot != null) slot.SetCardTex(true);
	}

	public bool IsPartyMemberExists()
	{
		return _partyManager.GetPartyMemberNum(_partyIdx) + _partyManager.GetSubMemberNum(_partyIdx) > 0;
	}

	// Only the leader of the main party is left (it can't be removed).
	public bool IsReaderOnly()
	{
		return _partyIdx == _partyManager.MainPartyIdx && _partyManager.GetPartyMemberNum(_partyIdx) == 1 && _partyManager.GetSubMemberNum(_partyIdx) == 0;
	}

	// Removes every member but the main party's leader; true when members are left.
	public bool RemoveAllPartyMember()
	{
		int first = _partyIdx == _partyManager.MainPartyIdx ? 1 : 0;
		for (int i = SlotNum - 1; i >= first; i--)
		{
			if (_slots[i].GetCardInfo() == null) continue;
			_partyManager.SetChangeTarget(_slots[i]);
			_partyManager.RemoveFromParty(_partyIdx);
		}
		CreatePartyList(_partyIdx);
		return IsPartyMemberExists();
	}

	// After the supporter screen: the slots name their members' supporters again.
	public void ResetSupporterBtn()
	{
		foreach (CardListItem slot in _slots) if (slot != null) slot.SetSupporterBtn(true);
	}

	// The main party is marked; another party with members can be made the main party.
	public void SetMainPartyTagState()
	{
		bool isMain = _partyIdx == _partyManager.MainPartyIdx;
		_txtMainParty.gameObject.SetActive(isMain);
		_txtMainParty.text = "★Main Party";
		_btnSetMain.gameObject.SetActive(!isMain && _partyManager.GetPartyMemberNum(_partyIdx) > 0);
	}

	void SetMainParty()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_partyManager.ResetMainPartyList(_partyIdx);
		CreatePartyList(_partyIdx);
	}

	void OnCardTap(CardListItem slot)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_partyManager.SetChangeTarget(slot);
		_seqObj.SendMessage("ChangePartyMember");
	}

	void OnButtonSelect(CardListItem slot)
	{
		if (slot.GetCardInfo() != null) _seqObj.SendMessage("ShowCardInfo", slot.GetMemberData());
	}

	void OnSupporterBtn(CardListItem slot)
	{
		if (slot.GetCardInfo() == null) return;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		PartyManager.SetSupportTarget(slot.GetMemberData());
		_seqObj.SendMessage("SelectSupporter");
	}
}
