using System;
using System.Collections.Generic;

// The user's own state (USER_DATA), with the cards, items, presents and parties that other records fill in.
public class PlayerInfo
{
	public string name;
	public string heroName;
	public int lv = 1;
	public int disp_exp;				// exp gained in this level
	public int next_exp;				// exp this level needs
	public int money;
	public int soulStone;
	public int gachaPt;
	public int staminaNow;
	public int staminaMax;
	public int stmRefillTime;			// server time when stamina is full again
	public int powerNow;				// soul (raid) power
	public int powerMax;
	public int costMax;
	public int cardMax;
	public int friendCnt;
	public int friendMax;
	public int presentCnt;
	public int tutorial = -1;			// step, see TUTORIAL_FLAG; -1: unknown
	public int clientFlag;				// USER_FLAGS bits
	public int optionFlag;
	public int startsale_expire;		// end of the starter sale
	public CharaExpUpInfo exp_up;		// exp up of the statue item
	public int nowFormIdx;				// the main party

	public CardInfo[] card = new CardInfo[0];
	public int[] ownedCard = new int[0];	// ids of every card the user has had
	public int[] item = new int[(int)ITEMLIST.MAX];
	public PresentInfo[] presentList;
	public PartyDeck deck = new PartyDeck();
	public PartyForm[] forms = newForms();
	public CharaResultInfo composeInfo;	// result of the last compose

	static PartyForm[] newForms()
	{
		PartyForm[] f = new PartyForm[(int)JobModeType.MAX];
		for (int i = 0; i < f.Length; i++) f[i] = new PartyForm();
		return f;
	}

	public int PartyFormMax { get { return forms.Length; } }

	// The statue item's exp up is running.
	public bool onStatueAffect { get { return exp_up != null && exp_up.rate > 1f && DataManager.getServerTime() < exp_up.event_end; } }

	public bool CheckClientFlag(USER_FLAGS flag) { return (clientFlag & (int)flag) != 0; }

	public CardInfo GetCardInfoByIndex(long idx)
	{
		if (card != null) foreach (CardInfo c in card) if (c != null && c.idx == idx) return c;
		return null;
	}

	// Puts the card in place of the one with the same idx, or adds it.
	public void SetCardInfo(CardInfo info)
	{
		for (int i = 0; i < card.Length; i++) if (card[i].idx == info.idx) { card[i] = info; return; }
		Array.Resize(ref card, card.Length + 1);
		card[card.Length - 1] = info;
	}

	public void RemoveCards(long[] idxs)
	{
		card = Array.FindAll(card, c => Array.IndexOf(idxs, c.idx) < 0);
	}

	public bool IsOwnedCard(int id) { return ownedCard != null && Array.IndexOf(ownedCard, id) >= 0; }

	// "card_list" of the book: the card ids the user has had, added to ownedCard.
	public void CheckCardProgress(object list)
	{
		int[] ids = MiniJSON.Json.ToObjectArray<int[]>(list);
		if (ids == null) return;
		List<int> owned = new List<int>(ownedCard ?? new int[0]);
		foreach (int id in ids) if (!owned.Contains(id)) owned.Add(id);
		ownedCard = owned.ToArray();
	}

	// Party i, or an empty party when there is none.
	public PartyForm GetPartyForm(int i)
	{
		return (i >= 0 && i < forms.Length && forms[i] != null) ? forms[i] : new PartyForm();
	}

	public long[] GetParty(int i) { return GetPartyForm(i).mainForm; }

	// The main party as saved to the server.
	public void UpdatePartyInfo(long[] main, long[] sub, long[] supMain, long[] supSub)
	{
		PartyForm f = new PartyForm();
		f.mainForm = main; f.subForm = sub; f.supMainForm = supMain; f.supSubForm = supSub;
		forms[nowFormIdx] = f;
	}

	public PlayerInfo DeepCopy()
	{
		PlayerInfo p = (PlayerInfo)MemberwiseClone();
		p.card = Array.ConvertAll(card, c => c.DeepCopy());
		p.forms = Array.ConvertAll(forms, f => f.DeepCopy());
		p.item = (int[])item.Clone();
		if (ownedCard != null) p.ownedCard = (int[])ownedCard.Clone();
		return p;
	}
}
