using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Fighters act by the AI table: the enemies walk in on the party, the party advances, both sides attack the nearest
// foe; the healer heals an ally below 70% HP; a member's skill runs (bhSkill) when asked for with the mana its job
// needs, and not without it.
public class BattleAITests
{
	[Fact]
	public void FightersActByTheirAITable()
	{
		using var run = new GameRun();
		foreach (Dictionary<string, object> wave in (List<object>)((Dictionary<string, object>)run.Server.Master.Battles["1"])["eneset"])
			foreach (Dictionary<string, object> e in (List<object>)wave["enemy"]) e["hp"] = 90000;
		BattleScreen.Enter(run);
		BattleManager bm = BattleScreen.Manager;
		CharaBehavior hero = Commands.Find("Chara_0").GetComponent<CharaBehavior>(), healer = Commands.Find("Chara_1").GetComponent<CharaBehavior>();
		Assert.Equal(BATTLE_TYPE.HEAL, healer._param.battleType);
		float heroX = hero._transform.position.x;
		var seen = new HashSet<string>();
		var firstX = new Dictionary<CharaBehavior, float>();
		bool walkedIn = false;
		Assert.True(GameRun.Frames(() => {
			foreach (CharaBehavior c in bm.GetMemberList(eCharaType.ALL))
			{
				seen.Add(c._type + ":" + c.GetBehaviorMode());
				if (c._type != eCharaType.ENEMY) continue;
				if (!firstX.ContainsKey(c)) firstX[c] = c._transform.position.x;
				walkedIn |= c.GetBehaviorMode() == eBehaviorMode.AttackNear && c._transform.position.x > firstX[c] + 1f;
			}
			return walkedIn && seen.Contains("PLAYER:AttackNear");
		}, 3000), string.Join(",", seen));
		Assert.True(hero._transform.position.x < heroX - 1f);
		Assert.Contains(bm.GetMemberList(eCharaType.ENEMY), e => e._param.hp < e._param.hpMax);

		// an ally below 70%: the healer turns to it
		CharaBehavior.AttackOther(eDamageType.Force, hero, hero._param.hpMax / 2, 0f, 0);
		int hp = hero._param.hp;
		bool healing = false;
		Assert.True(GameRun.Frames(() => (healing |= healer.GetBehaviorMode() == eBehaviorMode.Heal) && hero._param.hp > hp, 600));

		// the skill: nothing without the mana, the skill behaviour with it, and the mana is spent
		PanelManaGage mana = InterfaceManager.Get().GetManaGagePanel();
		Assert.Same(hero, InterfaceManager.Get().GetCharaInfo().GetCurrentChara());
		mana.UseMana(ELEMENT_TYPE.ALL, mana.GetCurrentManaNum());
		BattleScreen.Tap("Btn_Skill");
		Assert.False(GameRun.Frames(() => hero.GetBehaviorMode() == eBehaviorMode.Skill, 60));
		for (int i = 0; i < hero._param.skillCost; i++) mana.ProduceMana(Constants.GetJobMana(hero._param.jobType));
		BattleScreen.Tap("Btn_Skill");
		Assert.True(GameRun.Frames(() => hero.GetBehaviorMode() == eBehaviorMode.Skill || hero.isSkillAction, 60));
		Assert.Equal(0, mana.GetCurrentManaNum());
	}
}
