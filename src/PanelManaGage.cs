using UnityEngine;
using System.Collections.Generic;

// The party's mana gauge: gems of the jobs' colours, gained from wave bonuses and the field, spent by skills (a skill
// of cost n needs n gems of its job's colour, almighty gems standing in for any colour) and broken by enemy shots.
public class PanelManaGage : MonoBehaviour
{
	public const int MANA_MAX = 10;
	const float FLY_TIME = 0.5f;	// a gem from the field reaches the gauge after this

	public UILabel _txtMana;

	readonly List<ELEMENT_TYPE> _mana = new List<ELEMENT_TYPE>(MANA_MAX);
	readonly List<KeyValuePair<ELEMENT_TYPE, float>> _flying = new List<KeyValuePair<ELEMENT_TYPE, float>>();
	Vector3 _basePos;
	float _shakeTime, _shakePower;

	void Awake()
	{
		_basePos = transform.localPosition;
		Refresh();
	}

	void Update()
	{
		for (int i = _flying.Count - 1; i >= 0; i--) {
			float t = _flying[i].Value - Time.deltaTime;
			if (t > 0f) { _flying[i] = new KeyValuePair<ELEMENT_TYPE, float>(_flying[i].Key, t); continue; }
			ELEMENT_TYPE e = _flying[i].Key;
			_flying.RemoveAt(i);
			ProduceMana(e);
		}
		if (_shakeTime > 0f) {
			_shakeTime -= Time.deltaTime;
			transform.localPosition = _shakeTime > 0f ? _basePos + new Vector3(Random.Range(-_shakePower, _shakePower), Random.Range(-_shakePower, _shakePower), 0f) : _basePos;
		}
	}

	public int GetCurrentManaNum()
	{
		return _mana.Count;
	}

	int Count(ELEMENT_TYPE elem)
	{
		if (elem == ELEMENT_TYPE.ALL) return _mana.Count;
		int n = 0;
		foreach (ELEMENT_TYPE e in _mana) if (e == elem || e == ELEMENT_TYPE.ALL) n++;
		return n;
	}

	public bool IsExistEnoughMana(ELEMENT_TYPE elem, int cost)
	{
		return Count(elem) >= cost;
	}

	public bool IsExistEnoughMana(CharaBehavior chara)
	{
		return IsExistEnoughMana(Constants.GetJobMana(chara._param.jobType), chara._param.skillCost);
	}

	// Spends cost gems for a skill: its own colour first, then almighty ones; false (and nothing spent) when short.
	public bool UseMana(ELEMENT_TYPE elem, int cost)
	{
		if (!IsExistEnoughMana(elem, cost)) return false;
		for (int pass = 0; pass < 2 && cost > 0; pass++) {
			for (int i = _mana.Count - 1; i >= 0 && cost > 0; i--) {
				bool take = elem == ELEMENT_TYPE.ALL ? (pass == 1 || _mana[i] != ELEMENT_TYPE.ALL) : (_mana[i] == (pass == 0 ? elem : ELEMENT_TYPE.ALL));
				if (take) { _mana.RemoveAt(i); cost--; }
			}
		}
		Refresh();
		return true;
	}

	// A new gem; none when the gauge is full.
	public void ProduceMana(ELEMENT_TYPE elem)
	{
		if (_mana.Count >= MANA_MAX) return;
		_mana.Add(elem);
		Refresh();
	}

	// A gem dropped on the field at pos, flying into the gauge.
	public void ProduceManaFromField(ELEMENT_TYPE elem, Vector3 pos)
	{
		_flying.Add(new KeyValuePair<ELEMENT_TYPE, float>(elem, FLY_TIME));
	}

	// An enemy shot breaks num gems, the newest first.
	public void addManaDamage(int num)
	{
		_mana.RemoveRange(Mathf.Max(0, _mana.Count - num), Mathf.Min(num, _mana.Count));
		Refresh();
	}

	public void shakeManaPanel(float time, float power)
	{
		if (_shakeTime <= 0f) _basePos = transform.localPosition;
		_shakeTime = time;
		_shakePower = power;
	}

	// Takes the colours of the living members again (after a death or a continue).
	public void RefreshManaList()
	{
		Refresh();
	}

	// The gauge's text: the gems of each colour held or of a living member, e.g. "MANA 3  RED 2  YELLOW 1".
	void Refresh()
	{
		BattleManager bm = BattleManager.Get();
		List<ELEMENT_TYPE> active = bm != null ? bm.GetActiveManaList(false) : new List<ELEMENT_TYPE>();
		var sb = new System.Text.StringBuilder("MANA " + _mana.Count);
		for (ELEMENT_TYPE e = ELEMENT_TYPE.RED; e < ELEMENT_TYPE.MAX; e++) {
			int n = 0;
			foreach (ELEMENT_TYPE m in _mana) if (m == e) n++;
			if (n > 0 || active.Contains(e)) sb.Append("  ").Append(e).Append(' ').Append(n);
		}
		_txtMana.text = sb.ToString();
	}
}
