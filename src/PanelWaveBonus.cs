using UnityEngine;
using System.Collections.Generic;

// The wave bonus slot: a drum of 1, 2 or 3 mana turns at the wave's start (faster with Concentration abilities) and
// stops by itself or on a tap, on a prize drawn by the weights that the party's ManaLot abilities shift; the mana, of
// the living members' colours, goes to the gauge with GenerateBonus.
public class PanelWaveBonus : MonoBehaviour
{
	const float SPIN_TIME = 2.0f;	// turning time at speed rate 1
	const float SHOW_TIME = 0.5f;	// the prize stays shown this long before the bonus is finished

	public UILabel _txtDrum;

	GameObject _effectPrefab;
	float _speedRate = 1f;
	float _time;
	int _prize;		// 0 while turning, then 1 to 3
	float _showTime;

	public void InitializeDrum(GameObject effectPrefab)
	{
		_effectPrefab = effectPrefab;
		_time = 0f;
		_prize = 0;
	}

	public void setManaSpeedRate(float rate)
	{
		_speedRate = rate;
	}

	void Update()
	{
		if (_prize == 0) {
			_time += Time.deltaTime;
			_txtDrum.text = "MANA x" + ((int)(_time * 10f) % 3 + 1);
			if (_time >= SPIN_TIME * _speedRate) Stop();
		} else if (_showTime > 0f) {
			_showTime -= Time.deltaTime;
		}
	}

	// A tap on the slot stops it.
	public void OnTap()
	{
		if (_prize == 0) Stop();
	}

	void Stop()
	{
		float p1 = 0.7f, p2 = 0.2f, p3 = 0.1f;
		PlayerManager.Get().GetAbilityManaLotRate(ref p1, ref p2, ref p3);
		p1 = Mathf.Max(0f, p1);
		float r = Random.Range(0f, p1 + p2 + p3);
		_prize = r < p1 ? 1 : r < p1 + p2 ? 2 : 3;
		_txtDrum.text = "MANA BONUS x" + _prize;
		_showTime = SHOW_TIME;
		if (_effectPrefab != null) NGUITools.AddChild(gameObject, _effectPrefab);
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
	}

	public bool IsFinish()
	{
		return _prize > 0 && _showTime <= 0f;
	}

	// The prize's mana into the gauge, each gem of a living member's colour.
	public void GenerateBonus()
	{
		List<ELEMENT_TYPE> active = BattleManager.Get().GetActiveManaList(false);
		if (active.Count == 0) return;
		PanelManaGage gage = InterfaceManager.Get().GetManaGagePanel();
		for (int i = 0; i < _prize; i++) gage.ProduceMana(active[Random.Range(0, active.Count)]);
	}
}
