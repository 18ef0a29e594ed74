using System.Collections.Generic;
using UnityEngine;

// The reward sequence ("Reward"): the newly got cards that the gacha, presents and battles gather for it, each with its
// name, rarity and NEW when it was not had before. Btn_Next goes back to the lottery after a draw, on to the tutorial's
// next step while the tutorial leads, else to the map.
public class SeqReward : MonoBehaviour
{
	public static bool _isLottery;			// the cards come from a gacha draw

	static List<CardInfo> _newCardList;

	public GameObject _cardList;
	public UIButton _btnNext;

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

	void Start()
	{
		for (int i = 0; i < GetCardListNum(); i++)
		{
			CardInfo card = _newCardList[i];
			charaParameter chara = card.type == CardType.Chara ? DataManager.chara.get(card.ID) : null;
			UILabel label = NGUITools.AddChild(_cardList).AddComponent<UILabel>();
			label.name = "Card_" + i;
			label.text = (chara == null ? card.type + " " + card.ID : chara.name) + " " + new string('★', card.rarity) + (card.is_new ? " NEW" : string.Empty);
			label.transform.localPosition = new Vector3(0f, -60f * i, 0f);
		}
		UIEventListener.Get(_btnNext.gameObject).onClick += go => Next();
	}

	void Next()
	{
		if (!_btnNext.isEnabled) return;
		_btnNext.isEnabled = false;
		bool lottery = _isLottery;
		_isLottery = false;
		if (lottery) SequenceManager.ChangeSequence("Lottery");
		else if (TutorialManager.IsTutorialSequence()) TutorialManager.NextTutorialSequence(true);
		else SequenceManager.ChangeSequence("Map");
	}
}
