using System.Linq;
using UnityEngine;
using Xunit;

// The fighters' overhead gauges (StatusGage): the HP bar follows a hit, the damage number rises over the one hit,
// and status badges (StatusMessage) show over the fighter they concern, a critical hit's over its attacker.
public class BattleUiGaugeTests
{
	[Fact]
	public void GaugesShowHitsAndBadges()
	{
		using var run = new GameRun();
		BattleScreen.Enter(run, 4);
		BattleScreen.Tap("Btn_Auto");
		BattleScreen.Tap("Btn_Fast");
		Assert.True(GameRun.Frames(() => Commands.Find("Enemy_0") != null));
		CharaBehavior enemy = Commands.Find("Enemy_0").GetComponent<CharaBehavior>();
		StatusGage gage = enemy._statusGage;
		Assert.Equal(1f, gage._nullGageHP.localScale.x);

		// the first hit: its number over the enemy, the bar down to the HP left
		int hp = enemy._param.hp;
		TxtDamage txt = null;
		Assert.True(GameRun.Frames(() => (txt = Object.FindObjectsOfType<TxtDamage>().FirstOrDefault(t => t.transform.parent == gage.transform)) != null), "no damage number");
		Assert.Equal((hp - enemy._param.hp).ToString(), txt._damageTxt.text);
		Assert.Equal(Mathf.FloorToInt(100f * enemy._param.hp * enemy._param.inv_hpMax) / 100f, gage._nullGageHP.localScale.x, 3);

		// a critical hit's badge over the attacker (the hero now always hits hard)
		CharaBehavior hero = Commands.Find("Chara_0").GetComponent<CharaBehavior>();
		hero._param.criticalRate = 1f;
		StatusMessage badge = null;
		Assert.True(GameRun.Frames(() => (badge = Object.FindObjectsOfType<StatusMessage>().FirstOrDefault(m => m.gameObject.activeInHierarchy && m.transform.parent == hero._statusGage.transform)) != null ), "no badge");
		Assert.Equal("btl_gui_Status01", badge._iconSprite.spriteName);
	}
}
