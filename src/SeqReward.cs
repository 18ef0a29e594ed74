using System.Collections.Generic;
using UnityEngine;

// The reward sequence ("Reward"): for now the list of newly got cards that the gacha, presents and battles gather for it.
public class SeqReward : MonoBehaviour
{
	public static bool _isLottery;			// the cards come from a gacha draw

	static List<CardInfo> _newCardList;

	public static void CreateNewCardList()
	{
		_newCardList = new List<CardInfo>();
	}

	public static void AddCardList(CardInfo card)
	{
		if (_newCardList == null) CreateNewCardList();
		_newCardList.Add(card);
	}

	public static void ClearNewCardList()
	{
		_newCardList = null;
	}

	public static int GetCardListNum()
	{
		return _newCardList == null ? 0 : _newCardList.Count;
	}
}
