using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Damage and states on fighters of a running battle, through CharaBehavior.Attack: a critical hit is 1.5x before the
// weapon's flat attack, an element the target is weak to doubles, one it resists halves (resistance first), fire with ice
// keeps the weapon's element, a guard takes 40%, a counter halves the hit as its ability says; stun (down), freeze,
// slow and poison come from the hit's flags and run out on their timers, the poison ticking 5% of max HP.
public class BattleDamageTests
{
	static int Hit(CharaBehavior from, CharaBehavior to, eDamageType type, int damage, ATTACK_FLAG flag = 0)
	{
		int hp = to._param.hp;
		from.Attack(type, to, damage, 0f, (long)flag);
		return hp - to._param.hp;
	}

	static skillParameter Ability(ABILITY_TYPE type, float p0 = 0f, float p1 = 0f, float p2 = 0f, float p4 = 0f) =>
		new skillParameter { ability = type, param0 = p0, param1 = p1, param2 = p2, param4 = p4 };

	// Runs the battle for the given battle seconds.
	static void Run(BattleManager bm, float seconds)
	{
		float end = bm.GetBattleTime() + seconds;
		Assert.True(GameRun.Frames(() => bm.GetBattleTime() >= end, 20000));
	}

	[Fact]
	public void HitsAndStatesFollowTheRules()
	{
		using var run = new GameRun();
		foreach (Dictionary<string, object> wave in (List<object>)((Dictionary<string, object>)run.Server.Master.Battles["1"])["eneset"])
			foreach (Dictionary<string, object> e in (List<object>)wave["enemy"]) { e["attack"] = 1; e["hp"] = 900000; }
		BattleScreen.Enter(run);
		BattleManager bm = BattleScreen.Manager;
		CharaBehavior p = Commands.Find("Chara_0").GetComponent<CharaBehavior>();
		Assert.True(GameRun.Frames(() => p.GetBehaviorMode() == eBehaviorMode.AttackNear && p._attackTarget != null, 3000));
		CharaBehavior en = p._attackTarget;
		bm.PauseGame(true);
		en._param.guardRate = p._param.guardRate = 0f;

		// 100 with the weapon's 10; a critical 100 is a plain 150; the slime is weak to fire, ice only with a fire weapon
		Assert.Equal(10, p._param.weaponAtk);
		Assert.Equal(110, Hit(p, en, eDamageType.None, 100));
		Assert.Equal(Hit(p, en, eDamageType.None, 150), Hit(p, en, eDamageType.Critical, 100));
		Assert.Equal(220, Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.FIRE));
		Assert.Equal(110, Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.ICE));
		Assert.Equal(220, Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.FIRE | ATTACK_FLAG.ICE));
		p._param.weaponFlag = (long)ATTACK_FLAG.ICE;
		Assert.Equal(110, Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.FIRE | ATTACK_FLAG.ICE));
		p._param.weaponFlag = 0;
		en._param.setListSkill(new[] { Ability(ABILITY_TYPE.Fire) });
		en._param.setupAbilityFlag();
		Assert.Equal(55, Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.FIRE));

		// a guard (in wait) takes 40%
		en._param.guardRate = 1f;
		en.SetState(eCharaState.Wait);
		Assert.Equal(44, Hit(p, en, eDamageType.None, 100));
		en._param.guardRate = 0f;

		// a counter: the hit taken at the ability's rate, the counter requested against the attacker
		int plain = Hit(en, p, eDamageType.None, 100);
		p._param.setListSkill(new[] { Ability(ABILITY_TYPE.Counter, 1f, 2f, 0.5f, 1f) });
		p._param.setupAbilityFlag();
		Assert.Equal(plain / 2, Hit(en, p, eDamageType.None, 100));
		Assert.True(p._isCounterReq);
		p._param.setListSkill(null);
		p._param.setupAbilityFlag();

		// freeze stops the fighter until the next hit
		Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.FREEZE);
		Assert.True(en._charaStatus.isStop());
		Hit(p, en, eDamageType.None, 100);
		Assert.False(en._charaStatus.isStop());

		// the stun (down) is over after its 4 s
		bm.PauseGame(false);
		Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.DOWN);
		Assert.True(en._charaStatus.isDown());
		Run(bm, 3.5f);
		Assert.True(en._charaStatus.isDown());
		Run(bm, 1.5f);
		Assert.False(en._charaStatus.isDown());

		// poison and slow; everyone else stopped, so only the poison takes HP: 15 ticks of 5% every 4.2 s; slow ends after 60 s
		Hit(p, en, eDamageType.None, 100, ATTACK_FLAG.POISON | ATTACK_FLAG.SLOW);
		Assert.True(en._charaStatus.isPoison() && en._charaStatus.isSlow());
		foreach (CharaBehavior c in bm.GetMemberList(eCharaType.ALL, false, false, true, false)) c._charaStatus.SetStop(null, 999f, 0);
		int hp = en._param.hp, tick = en._param.hpMax / 20;
		Run(bm, 4.3f);
		Assert.Equal(hp - tick, en._param.hp);
		Run(bm, 56f);
		Assert.False(en._charaStatus.isSlow());
		Assert.True(en._charaStatus.isPoison());
		Run(bm, 3f);
		Assert.False(en._charaStatus.isPoison());
		Assert.Equal(hp - 15 * tick, en._param.hp);
	}
}
