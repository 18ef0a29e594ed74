using UnityEngine;

// One card of a card list: the member it shows (for now its data; the view comes with the full list item).
public class CardListItem : MonoBehaviour
{
	PartyManager.MemberData _memberData;

	public void SetCardInfo(PartyManager.MemberData data, bool isSelectList)
	{
		_memberData = data;
	}

	public PartyManager.MemberData GetMemberData()
	{
		return _memberData;
	}

	public CardInfo GetCardInfo()
	{
		return _memberData == null ? null : _memberData._cardInfo;
	}

	public PartyManager.CharacterType GetCharaType()
	{
		return _memberData == null ? PartyManager.CharacterType.None : _memberData._type;
	}
}
