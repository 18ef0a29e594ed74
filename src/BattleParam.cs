using System.Collections.Generic;
using UnityEngine;

// A fighter's battle stats, made from the master data and a card or an enemy entry, with the lookups of the
// abilities its skills (and its weapon's skill) carry.
public class BattleParam
{
	// What a healer's heal covers: reach, heal per cast as a rate of its attack, seconds between casts.
	public struct sHealerParam
	{
		public float _healRadius;
		public float _healRate;
		public float _healTime;
	}

	// Values no master field gives, by job (JOB_TYPE order): battle type, seconds between attacks, walk speed,
	// bullet speed, critical and guard chances, body and attack radius, physical and magic damage taken, heal reach.
	struct sJobDefault
	{
		public BATTLE_TYPE battle; public float atkSpeed, move, shot, critical, guard, body, reach, defPhysics, defMagic, healRadius;
		public long flag;
		public sJobDefault(BATTLE_TYPE b, float a, float m, float s, float c, float g, float br, float ar, float dp, float dm, float hr, long f) {
			battle = b; atkSpeed = a; move = m; shot = s; critical = c; guard = g; body = br; reach = ar; defPhysics = dp; defMagic = dm; healRadius = hr; flag = f;
		}
	}
	static readonly sJobDefault[] _jobDefault = {
		new sJobDefault(BATTLE_TYPE.SHORT_ATTACK, 1.2f, 2.0f, 0f, 0.10f, 0.10f, 0.5f, 1.8f, 1.0f, 1.0f, 0f, 0L),	// WARRIOR
		new sJobDefault(BATTLE_TYPE.LONG_ATTACK, 1.5f, 1.8f, 8f, 0.15f, 0.05f, 0.5f, 9.0f, 1.0f, 1.0f, 0f, (long)ATTACK_FLAG.ISBULLET),	// ARCHERY
		new sJobDefault(BATTLE_TYPE.LONG_ATTACK, 2.0f, 1.6f, 6f, 0.05f, 0.00f, 0.5f, 9.0f, 1.1f, 0.8f, 0f, (long)(ATTACK_FLAG.ISBULLET | ATTACK_FLAG.ISMAGIC)),	// WIZARD
		new sJobDefault(BATTLE_TYPE.HEAL, 2.0f, 1.6f, 6f, 0.05f, 0.05f, 0.5f, 1.5f, 1.0f, 0.9f, 3.0f, (long)ATTACK_FLAG.ISMAGIC),	// HEALER
		new sJobDefault(BATTLE_TYPE.SHORT_ATTACK, 1.5f, 1.5f, 0f, 0.05f, 0.30f, 0.6f, 1.5f, 0.8f, 1.0f, 0f, 0L),	// SHIELD
		new sJobDefault(BATTLE_TYPE.SHORT_ATTACK, 1.2f, 2.0f, 0f, 0.10f, 0.10f, 0.5f, 1.8f, 1.0f, 1.0f, 0f, 0L),	// ALMIGHTY
	};

	public int cid;
	public int lv;
	public int hp;
	public int hpMax;
	public float inv_hpMax;
	public int normalAtk;			// attack of a normal hit
	public int skillAtk;			// attack that skills scale
	public int weaponAtk;			// flat attack added to each hit
	public long weaponFlag;			// ATTACK_FLAG mask of the weapon (its element)
	public int hpflag;				// 0: normal, 1: boss, 2: big boss
	public JOB_TYPE jobType;
	public BATTLE_TYPE battleType;
	public MOVE_TYPE moveType;
	public GENDER_TYPE genderType;
	public float attackSpeed;		// seconds between actions
	public float moveSpeed;			// units a second
	public float shotSpeed;			// bullet units a second
	public float firstautoSkill;	// seconds to an enemy's first own skill; 0: none
	public float autoSkill;			// seconds between an enemy's own skills; 0: none
	public float criticalRate;
	public float guardRate;
	public int guardBonus;			// damage a guard takes off
	public float bodyRadius;
	public float attackRadius;
	public long attackFlag;			// ATTACK_FLAG mask of a normal hit
	public long weaponTypeAttackFlag;	// the WEAPON_ bit of the weapon kind
	public int weakFlag;			// WEAK_FLAG mask
	public float defphysics;		// physical damage taken rate
	public float defmagic;			// magic damage taken rate
	public int atvSkillID;			// SKILL_TYPE of the active skill
	public int skillCost;
	public float skillparam0, skillparam1, skillparam2, skillparam3, skillparam4, skillparam5, skillparam6;
	public long skillflag;
	public int iparam0;
	public string skillText;
	public int pattern0, pattern1, pattern2, pattern3, pattern4, pattern5, pattern6, pattern7, pattern8;	// boss pattern ids
	public int weaponID;
	public int weaponLV;
	public string modelName;
	public int motionID;
	public int effectFlag;			// EFFECT_FLAG mask of the hit effects
	public string SPMotionName;
	public string SPChargeMotionName;
	public float SPChargeTime;
	public float skillAtkRate = 1f;	// bonuses (KillUp, WaveUp) that a CANCEL hit resets
	public float skillMovRate = 1f;
	public float skillDefRate = 1f;
	public int weaponGuardBonus;
	public float weaponCriticalRate;
	public bool UseShield;
	public bool HaveShield;
	public int ShieldLife;
	public int ShieldNodeIndex;		// weapon node that holds the shield: 1 main, 2 sub
	public skillParameter WeaponSkillParam;
	public weaponParameter WeaponParam;
	public long Aparam;				// ACTION_FLAG mask
	// The weapon skill's hit power-up: after atknumber normal hits attacks are revision times stronger, after
	// CRInumber guards the critical chance rises by CRIrevision, each for the skill's param2 seconds.
	public float revision = 1f;
	public int atknumber;
	public float CRIrevision;
	public int CRInumber;
	public float statusAtk = 1f, statusMov = 1f, statusDef = 1f, statusBodyRadius = 1f, statusAtkRadius = 1f;
	public CharaStatus charaStat;
	public CharaBehavior myCharaBehavior;
	public bool isRaidBoss, isHelper, isFriend, isSPHelper;
	public long cardIndex = -1;
	public float chainStoryAtk = 1f;	// raid attack-up of the battle
	public int _nUpdateCount;

	charaParameter _charaParam;
	skillParameter[] _listSkill = new skillParameter[0];
	List<BattleBossPattern> _listPattern = new List<BattleBossPattern>();
	List<skillParameter> _abilities = new List<skillParameter>();
	sHealerParam _healer;
	float _condAtk = 1f, _condMov = 1f, _condDef = 1f;
	bool _conditionUp;
	int _attackCount, _guardCount;
	float _hitPowerTime, _criPowerTime;

	// A party member (or helper, or supporter) from its card.
	public void CreatePlayer(CardInfo card, bool isHelper = false, bool isFriend = false, bool isFromVs = false, FriendInfo helperFriend = null) {
		this.isHelper = isHelper;
		this.isFriend = isFriend;
		isSPHelper = isFromVs;
		cardIndex = card.idx;
		charaParameter cp = DataManager.chara.get(card.ID);
		float hpRate = 1f, atkRate = 1f;
		supporterRate(card, cp, ref hpRate, ref atkRate);
		setupChara(card.ID, card.lv, (int)((card.HP > 0 ? card.HP : cp.hp) * hpRate), (int)((card.ATK > 0 ? card.ATK : cp.atk) * atkRate), card.skillid);
		setupWeapon(card.weaponid, card.weaponlv, card.weaponAttack, card.weaponGuard, card.weaponCritical * 0.01f);
		daBattle battle = DataManager.battle;
		if (battle != null) {
			chainStoryAtk = DataManager.raid != null ? battle.raidAttackUp : 1f;
			daBattleCondition cond = battle.condition;
			if (cond != null && cond.idx.Exists(i => i.Value == card.idx)) {
				_conditionUp = true;
				hpMax = (int)(hpMax * cond.hp);
				_condAtk = 1f + cond.attack;
				_condMov = cond.movspeed;
				defphysics *= cond.defphysics;
				defmagic *= cond.defmagic;
				criticalRate *= cond.critical;
			}
		}
		PostCharaCreate();
	}

	// An enemy of a wave entry: its HP and attack come from the entry; a raid boss entry carries the HP left.
	public void CreateEnemy(EnemyInfo info) {
		charaParameter cp = DataManager.chara.get(info.eneid);
		setupChara(info.eneid, 1, info.hp > 0 ? info.hp : cp.hp, info.attack > 0 ? info.attack : cp.atk, null);
		setupWeapon(-1, 0, 0, 0, 0f);
		setupEnemy();
		if (info.hpMax > 0) {
			isRaidBoss = true;
			hpMax = info.hpMax;
			hp = info.hpCrnt;
		}
		PostCharaCreate();
	}

	// A fighter from the character master alone (a summon).
	public void CreateByID(int cid, bool isEnemy) {
		charaParameter cp = DataManager.chara.get(cid);
		setupChara(cid, 1, cp.hp, cp.atk, null);
		setupWeapon(-1, 0, 0, 0, 0f);
		if (isEnemy) {
			setupEnemy();
		}
	}

	// Finishes a creation: full HP (unless set), and the ability lookups.
	public void PostCharaCreate() {
		if (hpMax <= 0) {
			hpMax = 1;
		}
		if (hp <= 0 || hp > hpMax) {
			hp = hpMax;
		}
		inv_hpMax = 1f / hpMax;
		setupAbilityFlag();
	}

	void setupChara(int id, int level, int hpValue, int atk, int[] skillids) {
		charaParameter cp = DataManager.chara.get(id);
		_charaParam = cp;
		cid = id;
		lv = level;
		hpMax = hpValue;
		hp = 0;
		normalAtk = atk;
		skillAtk = atk;
		jobType = (JOB_TYPE)cp.jobtype;
		sJobDefault d = _jobDefault[Mathf.Clamp(cp.jobtype, 0, _jobDefault.Length - 1)];
		battleType = d.battle;
		moveType = battleType == BATTLE_TYPE.HEAL ? MOVE_TYPE.STOP : MOVE_TYPE.WEAK;
		genderType = (GENDER_TYPE)cp.gender;
		attackSpeed = d.atkSpeed;
		moveSpeed = d.move;
		shotSpeed = d.shot;
		criticalRate = d.critical;
		guardRate = d.guard;
		bodyRadius = d.body;
		attackRadius = d.reach;
		defphysics = d.defPhysics;
		defmagic = d.defMagic;
		attackFlag = d.flag;
		_healer._healRadius = d.healRadius;
		_healer._healRate = d.healRadius > 0f ? 1f : 0f;
		_healer._healTime = d.healRadius > 0f ? d.atkSpeed : 0f;
		weakFlag = cp.weak;
		hpflag = cp.hpflag;
		motionID = cp.motionid;
		modelName = CharacterFactory.GetModelName(id);
		SPMotionName = eCharaMotionState.MotionSkill.ToString();
		SPChargeMotionName = eCharaMotionState.MotionSkillAccumulate.ToString();

		// The skills: the first plain one is the active skill, the others give abilities.
		List<skillParameter> skills = new List<skillParameter>();
		foreach (int sid in skillids ?? cp.skillid ?? new int[0]) {
			skillParameter sp = DataManager.skill.get(sid);
			if (sp != null) {
				skills.Add(sp);
			}
		}
		_listSkill = skills.ToArray();
		skillParameter atv = skills.Find(s => s.ability == ABILITY_TYPE.NONE);
		atvSkillID = atv != null ? atv.skilltype : (int)SKILL_TYPE.NONE;
		if (atv != null) {
			skillCost = atv.cost;
			skillparam0 = atv.param0; skillparam1 = atv.param1; skillparam2 = atv.param2; skillparam3 = atv.param3;
			skillparam4 = atv.param4; skillparam5 = atv.param5; skillparam6 = atv.param6;
			skillflag = atv.flag;
			iparam0 = atv.iParam0;
			skillText = atv.text;
		}

		int[] ids = cp.pattern ?? new int[0];
		int[] p = new int[9];
		for (int i = 0; i < p.Length && i < ids.Length; i++) {
			p[i] = ids[i];
		}
		pattern0 = p[0]; pattern1 = p[1]; pattern2 = p[2]; pattern3 = p[3]; pattern4 = p[4];
		pattern5 = p[5]; pattern6 = p[6]; pattern7 = p[7]; pattern8 = p[8];
		_listPattern = new List<BattleBossPattern>();
		foreach (int pid in p) {
			BattleBossPattern bp = pid > 0 && DataManager.bossparameter != null ? DataManager.bossparameter.getBossPattern(pid) : null;
			if (bp != null) {
				_listPattern.Add(bp);
			}
		}
	}

	void setupWeapon(int id, int wlv, int atk, int guard, float critical) {
		weaponID = id;
		weaponLV = wlv;
		weaponAtk = atk;
		weaponGuardBonus = guard;
		guardBonus = guard;
		weaponCriticalRate = critical;
		criticalRate += critical;
		WeaponParam = DataManager.weapon.get(id);
		weaponFlag = WeaponParam != null ? WeaponParam.flag : 0L;
		weaponTypeAttackFlag = 0L;
		if (WeaponParam != null && WeaponParam.type >= WeaponKind.SWORD && WeaponParam.type <= WeaponKind.RIFLE) {
			weaponTypeAttackFlag = (long)ATTACK_FLAG.WEAPON_SWORD << (int)WeaponParam.type;
		}
		attackFlag |= weaponFlag | weaponTypeAttackFlag;
		WeaponSkillParam = WeaponParam != null && WeaponParam.skillid > 0 ? DataManager.skill.get(WeaponParam.skillid) : null;
		if (WeaponSkillParam != null) {
			atknumber = (int)WeaponSkillParam.param0;
			revision = WeaponSkillParam.param1;
			CRInumber = (int)WeaponSkillParam.param3;
			CRIrevision = WeaponSkillParam.param4;
		}
		// A shielder holds its shield in the sub weapon node; one breaking hit drops it.
		UseShield = HaveShield = jobType == JOB_TYPE.SHIELD;
		ShieldLife = UseShield ? 1 : 0;
		ShieldNodeIndex = UseShield ? 2 : 0;
		effectFlag = 0;
		if ((attackFlag & (long)ATTACK_FLAG.FIRE) != 0) effectFlag |= (int)EFFECT_FLAG.FIRE;
		if ((attackFlag & (long)ATTACK_FLAG.ICE) != 0) effectFlag |= (int)EFFECT_FLAG.ICE;
		if ((attackFlag & (long)ATTACK_FLAG.POISON) != 0) effectFlag |= (int)EFFECT_FLAG.POISON;
		if ((attackFlag & (long)ATTACK_FLAG.SLOW) != 0) effectFlag |= (int)EFFECT_FLAG.SLOW;
		if ((attackFlag & (long)ATTACK_FLAG.BLIND) != 0) effectFlag |= (int)EFFECT_FLAG.BLIND;
	}

	// Enemies use their skill on their own: only those of cost 0 or 12 and more, like CharaBehavior's copy.
	void setupEnemy() {
		int cost = _charaParam.cost;
		autoSkill = 0f;
		if ((cost >= 12 || cost == 0) && atvSkillID != (int)SKILL_TYPE.NONE) {
			autoSkill = 10 + skillCost * skillCost + ((Random.Range(0, 65535) % 7) - 3);
		}
		firstautoSkill = autoSkill;
	}

	// The supporter's ability (same job only): attack and HP rise with its level, more for the same home town.
	void supporterRate(CardInfo card, charaParameter cp, ref float hpRate, ref float atkRate) {
		if (card.supporterIdx < 0 || DataManager.user == null || DataManager.user.player == null) {
			return;
		}
		CardInfo sup = DataManager.user.player.GetCardInfoByIndex(card.supporterIdx);
		charaParameter sp = sup != null ? DataManager.chara.get(sup.ID) : null;
		if (sp == null || sp.jobtype != cp.jobtype || DataManager.superterAbility == null) {
			return;
		}
		supAbilityParameter ab = DataManager.superterAbility.get(sp.sup1);
		if (ab == null) {
			return;
		}
		float t = sup.maxlv_now > 1 ? Mathf.Clamp01((sup.lv - 1f) / (sup.maxlv_now - 1f)) : 1f;
		float home = (sp.home == cp.home && sp.home != 0) ? ab.param4 : 1f;
		atkRate = 1f + (Mathf.Lerp(ab.param0, ab.param1, t) - 1f) * home;
		hpRate = 1f + (Mathf.Lerp(ab.param2, ab.param3, t) - 1f) * home;
	}

	// Each frame: the hit power-up timers.
	public void UpdateParam() {
		if (_nUpdateCount == 0) {
			setupAbilityFlag();
		}
		_nUpdateCount++;
		float dt = Time.deltaTime;
		_hitPowerTime = Mathf.Max(0f, _hitPowerTime - dt);
		if (_criPowerTime > 0f) {
			_criPowerTime -= dt;
			if (_criPowerTime <= 0f) {
				_criPowerTime = 0f;
				criticalRate -= CRIrevision;
			}
		}
	}

	// Collects the abilities of the skills and of the weapon skill.
	public void setupAbilityFlag() {
		_abilities = new List<skillParameter>();
		foreach (skillParameter sp in _listSkill) {
			if (sp != null && sp.ability != ABILITY_TYPE.NONE) {
				_abilities.Add(sp);
			}
		}
		if (WeaponSkillParam != null && WeaponSkillParam.ability != ABILITY_TYPE.NONE) {
			_abilities.Add(WeaponSkillParam);
		}
	}

	public bool haveAbility(ABILITY_TYPE type) {
		return _abilities.Exists(s => s.ability == type);
	}

	// Every ability of the type (an empty list when none).
	public List<skillParameter> GetAbilityList(ABILITY_TYPE type) {
		return _abilities.FindAll(s => s.ability == type);
	}

	// The first ability of the type, in list (or in its own abilities when null).
	public skillParameter GetAbility(ABILITY_TYPE type, List<skillParameter> list = null) {
		return (list ?? _abilities).Find(s => s.ability == type);
	}

	// The ability of the type whose param N is the largest (bigger) or the smallest.
	public skillParameter GetAbility_Param0(ABILITY_TYPE type, List<skillParameter> list, bool bigger) { return pick(type, list, bigger, s => s.param0); }
	public skillParameter GetAbility_Param1(ABILITY_TYPE type, List<skillParameter> list, bool bigger) { return pick(type, list, bigger, s => s.param1); }
	public skillParameter GetAbility_Param2(ABILITY_TYPE type, List<skillParameter> list, bool bigger) { return pick(type, list, bigger, s => s.param2); }
	public skillParameter GetAbility_Param3(ABILITY_TYPE type, List<skillParameter> list, bool bigger) { return pick(type, list, bigger, s => s.param3); }

	skillParameter pick(ABILITY_TYPE type, List<skillParameter> list, bool bigger, System.Func<skillParameter, float> value) {
		skillParameter best = null;
		foreach (skillParameter s in list ?? _abilities) {
			if (s.ability == type && (best == null || (bigger ? value(s) > value(best) : value(s) < value(best)))) {
				best = s;
			}
		}
		return best;
	}

	// Attack rate of a hit: raid attack-up, bonuses, battle condition and party abilities; normal hits also
	// take the status scale and the hit power-up (skills take those through getAbilitySkillAttackRate).
	public float GetAbilityAttack(eCharaType type, CharaBehavior target, bool notCalc, eDamageType damageType) {
		float rate = partyRate(type, target, notCalc, damageType, true);
		if (damageType != eDamageType.Skill) {
			rate *= chainStoryAtk * skillAtkRate * _condAtk * statusAtk;
			if (_hitPowerTime > 0f && (damageType == eDamageType.None || damageType == eDamageType.Critical)) {
				rate *= revision;
			}
		}
		return rate;
	}

	// Rate of the damage taken: status scale, bonuses and party abilities (below 1 takes less).
	public float GetAbilityDefence(eCharaType type, CharaBehavior attacker, bool notCalc, eDamageType damageType) {
		return statusDef * skillDefRate * partyRate(type, attacker, notCalc, damageType, false);
	}

	float partyRate(eCharaType type, CharaBehavior other, bool notCalc, eDamageType damageType, bool attack) {
		PlayerManager pm = type == eCharaType.PLAYER ? PlayerManager.Get() : null;
		if (pm == null) {
			return 1f;
		}
		return attack ? pm.GetAbilityAttack(this, other, notCalc, damageType) : pm.GetAbilityDefence(this, other, notCalc, damageType);
	}

	// Skill power rate (bhSkillUtil): raid attack-up, bonuses and battle condition.
	public float getAbilitySkillAttackRate() {
		return chainStoryAtk * skillAtkRate * _condAtk;
	}

	// Walk speed rate of the party abilities and the battle condition (with the slow rate, CharaStatus.calcMoveRate).
	public float GetAbilityWalkSpeed(eCharaType type) {
		PlayerManager pm = type == eCharaType.PLAYER ? PlayerManager.Get() : null;
		return (pm != null ? pm.GetAbilityWalkSpeed(this) : 1f) * _condMov;
	}

	// Walk speed rate of the bonuses.
	public float getAbilityMoveRate() {
		return skillMovRate;
	}

	// Flags the ArtsFlag abilities always add to skills (those of chance 1 or more).
	public long getAbilityAttackFlagSkill() {
		long flag = 0L;
		foreach (skillParameter s in GetAbilityList(ABILITY_TYPE.ArtsFlag)) {
			if (s.param0 >= 1f) {
				flag |= s.flag;
			}
		}
		return flag;
	}

	// Bonuses of KillUp and WaveUp: attack, walk and damage-taken rates (0: unchanged).
	public void AddSkillBonus(float atk, float mov, float def) {
		if (atk > 0f) skillAtkRate *= atk;
		if (mov > 0f) skillMovRate *= mov;
		if (def > 0f) skillDefRate *= def;
	}

	// Counts normal and critical hits for the weapon skill's hit power-up.
	public void incAttackNum(eDamageType damageType) {
		if (atknumber <= 0 || (damageType != eDamageType.None && damageType != eDamageType.Critical)) {
			return;
		}
		if (++_attackCount >= atknumber) {
			_attackCount = 0;
			_hitPowerTime = WeaponSkillParam.param2;
		}
	}

	// Counts guards for the weapon skill's critical power-up.
	public void incGuardNum(CharaBehavior attacker) {
		if (CRInumber <= 0) {
			return;
		}
		if (++_guardCount >= CRInumber) {
			_guardCount = 0;
			if (_criPowerTime <= 0f) {
				criticalRate += CRIrevision;
			}
			_criPowerTime = WeaponSkillParam.param2;
		}
	}

	public bool isHitNormalPowerup() { return _hitPowerTime > 0f || _criPowerTime > 0f; }
	public float getHitNormalLongestTime() { return Mathf.Max(_hitPowerTime, _criPowerTime); }

	// Attack up at the battle's start (abilities, battle condition), and at any time (also bonuses, power-up).
	public bool isAbilityAttackPowerUp_First() { return _condAtk * partyRate(myType(), null, true, eDamageType.None, true) > 1f; }
	public bool isAbilityAttackPowerUp() { return isAbilityAttackPowerUp_First() || skillAtkRate > 1f || _hitPowerTime > 0f; }
	public bool isAbilityDefencePowerUp_First() { return partyRate(myType(), null, true, eDamageType.None, false) < 1f; }
	public bool isAbilityDefencePowerUp() { return isAbilityDefencePowerUp_First() || skillDefRate < 1f; }
	public bool isBattleConditionUp() { return _conditionUp; }
	public bool isBigBossType() { return hpflag >= 2; }

	eCharaType myType() { return myCharaBehavior != null ? myCharaBehavior._type : eCharaType.ENEMY; }

	public charaParameter getCharaParameter() { return _charaParam; }
	public void setCharaParameter(charaParameter param) { _charaParam = param; }
	public sHealerParam getHealerParam() { return _healer; }
	public void setHealerParam(sHealerParam param) { _healer = param; }
	public List<BattleBossPattern> getListPattern() { return _listPattern; }
	public void setListPattern(List<BattleBossPattern> list) { _listPattern = list ?? new List<BattleBossPattern>(); }
	public skillParameter[] getListSkill() { return _listSkill; }
	public void setListSkill(skillParameter[] list) { _listSkill = list ?? new skillParameter[0]; }
}
