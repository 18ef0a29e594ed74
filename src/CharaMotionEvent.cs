/*
 * Turns animation event calls on a character into battle particle effects, camera actions and
 * sounds. Initialize must run first: it links this component with a CharaBehavior, finds the main
 * weapon, sub weapon and extra nodes, and resets the effect settings; until then every method that
 * checks the behavior returns at once. Setter events such as single mode, offsets, scale, force
 * finish and UV reverse change private state that later spawn calls read, so their order within a
 * motion matters. Each spawn method filters by skill through ConvertSkillName, asks
 * BattleEffectManager for a particle, names it after the effect and parents it to a node. The
 * attribute wrappers add a check on the behavior's effect flag before delegating.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaMotionEvent : MonoBehaviour
{
	public GameObject _objParent;
	private CharaBehavior myBehavior_ = null;		// キャラモーション担当のビヘイビア
	public string _boneName = null;					// どのボーンにひっつくか

	/// <summary>
	/// Node found in Initialize by the pattern passed to getNodeFromName; AttachEffectExtra parents
	/// its effects here, and it must be non-null when single mode calls FindChild on it.
	/// </summary>
	private Transform transformExtra_ = null;
	private Transform transformWeapon_ = null;		// 武器のTransformを保持
	private Transform transformWeapon2_ = null;		// サブ武器のTransformを保持
	/// <summary>
	/// World-space offset added to the character position in ExecEffect; resetParameter and
	/// SetEffectForeground load the foreground value, and SetEffectBackground loads the back value.
	/// </summary>
	private Vector3 effectOffset_ = Vector3.zero;	// エフェクト用のオフセット変数
	private bool bEffectNoRotation_ = false;		// エネミーのエフェクトを回転させない
	private bool bForceFinishEffect_ = false;		// 強制終了用フラグ

	/// <summary>
	/// Extra Y and Z shifts added to the spawn position by every spawn method; SetEffectOffsetY and
	/// SetEffectOffsetZ set them from event strings.
	/// </summary>
	private float fEffectOffsetY_ = 0.0f;
	private float fEffectOffsetZ_ = 0.0f;
	/// <summary>
	/// When true, spawns use a uniform scale of fEffectScale_ on all three axes instead of the
	/// default scale.
	/// </summary>
	private bool bEffectScale_ = false;
	private float fEffectScale_ = 1.0f;
	// エフェクト発動モード
	private bool bEffectMultiMode_ = true;			// モードのオンオフ(子としての発動をするかの確認フラグ)
	private bool bEffectUVChange_ = true;			// UVを反転させるか

	private bool bEffectHighPriority_ = false;		// 優先度が高いもの(スローでも動く)

	/// <summary>
	/// Holds a weak reference, so an effect that has already been destroyed elsewhere shows up as a
	/// null Target instead of being kept alive by this list.
	/// </summary>
	private class cForceFinishEffect
	{
		internal WeakReferenceGeneric<Transform> _effect = null;
	}
	/// <summary>
	/// Effects spawned while bForceFinishEffect_ was set; resetParameter destroys any of them still
	/// alive and then empties the list.
	/// </summary>
	private List<cForceFinishEffect> effectForceFinish_ = new List<cForceFinishEffect>();

	// シーケンスで呼ぶ方に書いても可
	public bool EffectHighPriority
	{
		// Passed as the first argument of every SetParticleSystem call; resetParameter does not
		// touch it, so it stays as set until assigned again.
		set	{ bEffectHighPriority_ = value; }
	}

	/// <summary>
	/// 主武器位置取得
	/// </summary>
	/// <returns>The main weapon transform.</returns>
	internal Transform getMainWeaponTransform()
	{
		// Null until Initialize has resolved the node from the character's type.
		return transformWeapon_;
	}

	/// <summary>
	/// 副武器位置取得
	/// </summary>
	/// <returns>The sub weapon transform.</returns>
	internal Transform getSubWeaponTransform()
	{
		// Null until Initialize has resolved the node from the character's type.
		return transformWeapon2_;
	}

	/// <summary>
	/// パラメータ再セット
	/// </summary>
	internal void resetParameter()
	{
		// Entries whose weak reference is already dead are skipped, and the Clear below drops them
		// together with the destroyed ones.
		foreach(var effect in effectForceFinish_)
		{
			WeakReferenceGeneric<Transform> wrTransform = effect._effect;
			if (wrTransform != null &&
				wrTransform.Target != null)
			{
				Transform transform = wrTransform.Target;
				Destroy(transform.gameObject);
				effect._effect = null;
			}
		}
		effectForceFinish_.Clear();
		
		// Restores the defaults below, matching the field initializers except for the offset,
		// which comes from GroundManager's foreground value.
		effectOffset_ = GroundManager.GetOffsetEffect();
		bEffectMultiMode_ = true;
		bEffectNoRotation_ = false;
		bForceFinishEffect_ = false;
		bEffectUVChange_ = true;

		fEffectOffsetY_ = 0.0f;
		fEffectOffsetZ_ = 0.0f;
		bEffectScale_ = false;
		fEffectScale_ = 1.0f;
	}

	public void Initialize(CharaBehavior behavior, string bone)
	{
		myBehavior_ = behavior;
		_boneName = bone;

		// Back-reference so the behavior can reach this component; it is set before the node
		// lookups, which use the behavior's type.
		myBehavior_.charaMotionEvent = this;

		Transform nodeCharacter = transform;

		// 武器情報
		transformWeapon_ = CharacterFactory.getMainWeaponNode(myBehavior_._type, nodeCharacter);
		transformWeapon2_ = CharacterFactory.getSubWeaponNode(myBehavior_._type, nodeCharacter);

		// The effect parameters are reset last, so that any effects tracked from an earlier use of
		// this component are destroyed before new events arrive.
		transformExtra_ = CharacterFactory.getNodeFromName("joe$", nodeCharacter);
		
		// パラメータセット
		resetParameter();
	}
	
	// 攻撃
	private void SetEffectAttack()
	{
		if (myBehavior_ == null)
		{
			return;
		}

		JOB_TYPE eType = myBehavior_._param.jobType;
		switch(eType)
		{
		// 剣士
		case JOB_TYPE.WARRIOR:
		case JOB_TYPE.SHIELD:
			break;
		// 弓
		case JOB_TYPE.ARCHERY:
			break;
		// 魔法
		case JOB_TYPE.WIZARD:
			break;
		// 回復
		case JOB_TYPE.HEALER:
			break;
		}
	}

	// スキル
	private void SetEffectSkill()
	{
		if (myBehavior_ == null)
		{
			return;
		}

		JOB_TYPE eType = myBehavior_._param.jobType;
		switch(eType)
		{
		// 剣士
		case JOB_TYPE.WARRIOR:
			break;
		// 弓
		case JOB_TYPE.ARCHERY:
			break;
		// 魔法
		case JOB_TYPE.WIZARD:
			break;
		// 回復
		case JOB_TYPE.HEALER:
			break;
		}
	}

	// ダメージ
	private void SetEffectDamage()
	{
		if (myBehavior_ == null)
		{
			return;
		}
	}

	/// <summary>
	/// 重複するエフェクト設定名を対象エフェクトのみの有効化する
	/// してない関数に対してもチェックを入れるが，まぁ気にしない
	/// 例) 
	/// ◆attach_effect_weapon_fire_common:Common_Sabakitabi
	/// 　SetEffectWeaponFire
	/// ◆attach_effect_weapon_fire_common:Action_Attack_Fire
	/// 　SetEffectWeaponFire
	/// や
	/// ◆●1_effect_common_attack:Action_Attack_Fire
	/// 　->ExecEffectAttack
	/// ◆●3_effect_common_skill:Common_Forward_Direction
	/// 　->ExecEffectAttack
	/// ◆●3_effect_common_skill:Common_Balance_Direction
	/// 　->ExecEffectAttack
	/// ◆●3_effect_common_skill:Common_Backward_Direction
	/// 　->ExecEffectAttack
	/// みたいなパターンを想定してます
	/// </summary>
	/// <returns><c>true</c>, if convert skill name was one before, <c>false</c> otherwise.</returns>
	/// <param name="effectName">Effect name.</param>
	private bool ConvertSkillName(ref string effectName)
	{
		// スキル名の指定(:)が無い場合は常に再生する
		int nIndex = effectName.IndexOf(":");
		// A missing colon gives -1 and a leading colon gives 0; in both cases the name is left
		// unchanged and the effect always plays.
		if (nIndex <= 0)
		{
			return true;
		}
		// Example: "attach_effect_weapon_fire_common:Action_Attack_Fire" leaves effectName as
		// "attach_effect_weapon_fire_common" and strSubName as "Action_Attack_Fire".
		string strSubName = effectName.Substring( nIndex + 1 );
		effectName = effectName.Substring(0, nIndex);

		// アクティブスキルのみ表示
		SKILL_TYPE eType = SKILL_TYPE.MAX;
		// A skill utility on the behavior takes priority; otherwise the active skill ID from the
		// battle parameters is cast to SKILL_TYPE.
		if (myBehavior_.skillUtil != null)
		{
			eType = myBehavior_.skillUtil.SkillType;
		}
		else
		{
			BattleParam param = myBehavior_._param;
			eType = (SKILL_TYPE)param.atvSkillID;
		}

		// The suffix must be the exact name of a SKILL_TYPE member, because Enum.Parse throws for
		// unknown names. The method returns true only when it matches the current skill.
		if (eType == (SKILL_TYPE)System.Enum.Parse(typeof(SKILL_TYPE), strSubName))
		{
			return true;
		}
		return false;
	}

	// エフェクト
	public void ExecActionEvent()
	{
		if (myBehavior_ == null)
		{
			return;
		}

		myBehavior_.ExecActionEvent();
	}

	// エフェクト
	public void ExecEffect(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// スキル名が指定と異なる場合，再生をスキップする
		if (!ConvertSkillName(ref effectName))
		{
			return;
		}

		bool bExist = true;
		if (bEffectMultiMode_ == false)
		{
			// Spawned effects are renamed to effectName and parented under this same transform, so
			// a match here means the same effect is still playing.
			Transform childEffect = myBehavior_._transform.FindChild(effectName);
			if (childEffect != null)
			{
				bExist = false;
			}
		}

		// 繰り返し不可モードの場合，既に発動しているかをチェックして重複発動を防ぐ
		if (bExist)
		{
			// The spawn point is the character's world position plus the foreground or background
			// offset, then the Y and Z shifts. The parent setter below keeps this world position.
			Vector3 pos = myBehavior_._transform.position + effectOffset_;
			pos.y += fEffectOffsetY_;
			pos.z += fEffectOffsetZ_;
			// Without a scale override, the effect copies the body's local scale, so it follows
			// the body's size and any sign flip in that scale.
			Vector3 bef_scale = bEffectScale_ ? Vector3.one * fEffectScale_ : myBehavior_._bodyTransform.localScale;
			bool isReverse = bEffectNoRotation_ ? true : false;
			// isReverse is forced true by the no-rotation flag; otherwise it is true only when the
			// material reports the PLAYER direction.
			if (!isReverse) isReverse = myBehavior_._charaMat.GetDirection() == eCharaType.PLAYER;

			Transform trans = BattleEffectManager.Get().SetParticleSystem(bEffectHighPriority_, "Prefab/" + effectName, pos, bef_scale, isReverse, 0.0f, true, bEffectUVChange_);
			// The name is set before parenting because single-mode lookups search for this exact
			// child name.
			trans.name = effectName;
			trans.parent = myBehavior_._transform;

			// The flag is read at spawn time, so only effects created while it is on are tracked
			// for destruction in resetParameter.
			if (bForceFinishEffect_)
			{
				cForceFinishEffect effect = new cForceFinishEffect();
				effect._effect = new WeakReferenceGeneric<Transform>(trans);
				effectForceFinish_.Add(effect);
			}
		}
	}

	// アントリビュートなしのエフェクト
	public void ExecEffectNoAttr(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// Plays only when no attribute flag is set at all. The attribute wrappers below instead
		// test one flag each, through Constants.GetEffectFlag.
		if (myBehavior_._param.effectFlag != 0)
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 火属性のエフェクト
	public void ExecEffectFire(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.FIRE))
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 氷属性のエフェクト
	public void ExecEffectIce(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.ICE))
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 毒属性のエフェクト
	public void ExecEffectPoison(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.POISON))
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 減速属性のエフェクト
	public void ExecEffectSlow(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.SLOW))
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 盲目属性のエフェクト
	public void ExecEffectBlind(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.BLIND))
		{
			return;
		}

		ExecEffect(effectName);
	}

	// 手エフェクト
	public void AttachEffectWeapon(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// スキル名が指定と異なる場合，再生をスキップする
		if (!ConvertSkillName(ref effectName))
		{
			return;
		}
		
		bool bExist = true;
		if (bEffectMultiMode_ == false)
		{
			// Single mode here searches the main weapon node, because that is where this method
			// parents its effects.
			Transform childEffect = transformWeapon_.FindChild(effectName);
			if (childEffect != null)
			{
				bExist = false;
			}
		}
		
		// 繰り返し不可モードの場合，既に発動しているかをチェックして重複発動を防ぐ
		if (bExist)
		{
			Vector3 pos = Vector3.zero;
			pos.y += fEffectOffsetY_;
			pos.z += fEffectOffsetZ_;
			// The default scale is 1 instead of the body scale, and reverse is always passed as
			// true for weapon effects.
			Vector3 bef_scale = bEffectScale_ ? Vector3.one * fEffectScale_ : Vector3.one;
			Transform trans = BattleEffectManager.Get().SetParticleSystem(bEffectHighPriority_, "Prefab/" + effectName, pos, bef_scale, true, 0.0f, true, bEffectUVChange_);
			trans.name = effectName;
			// After parenting, localPosition and localRotation are reset, so the effect sits at
			// the weapon node's origin with its orientation and moves with the weapon.
			trans.parent = transformWeapon_;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;

			if (bForceFinishEffect_)
			{
				cForceFinishEffect effect = new cForceFinishEffect();
				effect._effect = new WeakReferenceGeneric<Transform>(trans);
				effectForceFinish_.Add(effect);
			}
		}
	}

	// アントリビュートなしのエフェクト
	public void AttachEffectWeaponNoAttr(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (myBehavior_._param.effectFlag != 0)
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 火属性のエフェクト
	public void AttachEffectWeaponFire(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.FIRE))
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 氷属性のエフェクト
	public void AttachEffectWeaponIce(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.ICE))
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 毒属性のエフェクト
	public void AttachEffectWeaponPoison(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.POISON))
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 減速属性のエフェクト
	public void AttachEffectWeaponSlow(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.SLOW))
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 盲目属性のエフェクト
	public void AttachEffectWeaponBlind(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.BLIND))
		{
			return;
		}

		AttachEffectWeapon(effectName);
	}

	// 手エフェクト
	public void AttachEffectWeapon2(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// スキル名が指定と異なる場合，再生をスキップする
		if (!ConvertSkillName(ref effectName))
		{
			return;
		}

		bool bExist = true;
		if (bEffectMultiMode_ == false)
		{
			// Same flow as AttachEffectWeapon, but with the sub weapon node as both the
			// duplicate-search root and the parent.
			Transform childEffect = transformWeapon2_.FindChild(effectName);
			if (childEffect != null)
			{
				bExist = false;
			}
		}

		// 繰り返し不可モードの場合，既に発動しているかをチェックして重複発動を防ぐ
		if (bExist)
		{
			Vector3 pos = Vector3.zero;
			pos.y += fEffectOffsetY_;
			pos.z += fEffectOffsetZ_;
			Vector3 bef_scale = bEffectScale_ ? Vector3.one * fEffectScale_ : Vector3.one;
			Transform trans = BattleEffectManager.Get().SetParticleSystem(bEffectHighPriority_, "Prefab/" + effectName, pos, bef_scale, true, 0.0f, true, bEffectUVChange_);
			trans.name = effectName;
			trans.parent = transformWeapon2_;
			trans.localPosition = Vector3.zero;
			trans.localRotation = Quaternion.identity;
			
			if (bForceFinishEffect_)
			{
				cForceFinishEffect effect = new cForceFinishEffect();
				effect._effect = new WeakReferenceGeneric<Transform>(trans);
				effectForceFinish_.Add(effect);
			}
		}
	}

	// アントリビュートなしのエフェクト
	public void AttachEffectWeapon2NoAttr(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (myBehavior_._param.effectFlag != 0)
		{
			return;
		}
		
		AttachEffectWeapon2(effectName);
	}

	// 火属性のエフェクト
	public void AttachEffectWeapon2Fire(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.FIRE))
		{
			return;
		}

		AttachEffectWeapon2(effectName);
	}

	// 氷属性のエフェクト
	public void AttachEffectWeapon2Ice(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.ICE))
		{
			return;
		}

		AttachEffectWeapon2(effectName);
	}

	// 毒属性のエフェクト
	public void AttachEffectWeapon2Poison(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.POISON))
		{
			return;
		}

		AttachEffectWeapon2(effectName);
	}

	// 減速属性のエフェクト
	public void AttachEffectWeapon2Slow(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.SLOW))
		{
			return;
		}

		AttachEffectWeapon2(effectName);
	}

	// 盲目属性のエフェクト
	public void AttachEffectWeapon2Blind(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.BLIND))
		{
			return;
		}

		AttachEffectWeapon2(effectName);
	}

	// エクストラエフェクト
	public void AttachEffectExtra(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// スキル名が指定と異なる場合，再生をスキップする
		if (!ConvertSkillName(ref effectName))
		{
			return;
		}

		bool bExist = true;
		if (bEffectMultiMode_ == false)
		{
			// Same flow as the weapon attach, but with the extra node as both the duplicate-search
			// root and the parent.
			Transform childEffect = transformExtra_.FindChild(effectName);
			if (childEffect != null)
			{
				bExist = false;
			}
		}

		// 繰り返し不可モードの場合，既に発動しているかをチェックして重複発動を防ぐ
		if (bExist)
		{
			Vector3 pos = Vector3.zero;
			pos.y += fEffectOffsetY_;
			pos.z += fEffectOffsetZ_;
			Vector3 bef_scale = bEffectScale_ ? Vector3.one * fEffectScale_ : Vector3.one;
			Transform trans = BattleEffectManager.Get().SetParticleSystem(bEffectHighPriority_, "Prefab/" + effectName, pos, bef_scale, true, 0.0f, true, bEffectUVChange_);
			trans.name = effectName;

			// The rotation returned from SetParticleSystem is saved and reapplied as a local
			// rotation under the extra node. Only the position is snapped to the node origin.
			Quaternion quaternion = trans.localRotation;
			trans.parent = transformExtra_;
			trans.localPosition = Vector3.zero;
			trans.localRotation = quaternion;

			if (bForceFinishEffect_)
			{
				cForceFinishEffect effect = new cForceFinishEffect();
				effect._effect = new WeakReferenceGeneric<Transform>(trans);
				effectForceFinish_.Add(effect);
			}
		}
	}

	// アントリビュートなしのエフェクト
	public void AttachEffectExtraNoAttr(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (myBehavior_._param.effectFlag != 0)
		{
			return;
		}

		AttachEffectExtra(effectName);
	}
	
	// 火属性のエフェクト
	public void AttachEffectExtraFire(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.FIRE))
		{
			return;
		}

		AttachEffectExtra(effectName);
	}
	
	// 氷属性のエフェクト
	public void AttachEffectExtraIce(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.ICE))
		{
			return;
		}

		AttachEffectExtra(effectName);
	}
	
	// 毒属性のエフェクト
	public void AttachEffectExtraPoison(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.POISON))
		{
			return;
		}

		AttachEffectExtra(effectName);
	}
	
	// 減速属性のエフェクト
	public void AttachEffectExtraSlow(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.SLOW))
		{
			return;
		}

		AttachEffectExtra(effectName);
	}
	
	// 盲目属性のエフェクト
	public void AttachEffectExtraBlind(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.BLIND))
		{
			return;
		}

		AttachEffectExtra(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenter(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// スキル名が指定と異なる場合，再生をスキップする
		if (!ConvertSkillName(ref effectName))
		{
			return;
		}

		bool bExist = true;
		if (bEffectMultiMode_ == false)
		{
			// Duplicates are searched under the character transform, the same parent ExecEffect
			// uses, so a same-named effect from either method blocks the other in single mode.
			Transform childEffect = myBehavior_._transform.FindChild(effectName);
			if (childEffect != null)
			{
				bExist = false;
			}
		}
		
		// 繰り返し不可モードの場合，既に発動しているかをチェックして重複発動を防ぐ
		if (bExist)
		{
			// Unlike ExecEffect, the base position is this fixed point, not the character
			// position, and effectOffset_ is not added; only the Y and Z shifts apply.
			Vector3 pos = new Vector3(4.5f, 0.0f, 2.25f);
			pos.y += fEffectOffsetY_;
			pos.z += fEffectOffsetZ_;
			bool isReverse = bEffectNoRotation_ ? true : false;
			if (!isReverse) isReverse = myBehavior_._charaMat.GetDirection() == eCharaType.PLAYER;
			// The default scale is 1 here, unlike ExecEffect, which copies the body scale.
			Vector3 bef_scale = bEffectScale_ ? Vector3.one * fEffectScale_ : Vector3.one;
			Transform trans = BattleEffectManager.Get().SetParticleSystem(bEffectHighPriority_, "Prefab/" + effectName, pos, bef_scale, isReverse, 0.0f, true, bEffectUVChange_);
			trans.name = effectName;
			trans.parent = myBehavior_._transform;

			if (bForceFinishEffect_)
			{
				cForceFinishEffect effect = new cForceFinishEffect();
				effect._effect = new WeakReferenceGeneric<Transform>(trans);
				effectForceFinish_.Add(effect);
			}
		}
	}

	// 中心エフェクト
	public void AttachEffectCenterNoAttr(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		if (myBehavior_._param.effectFlag != 0)
		{
			return;
		}
		
		AttachEffectCenter(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenterFire(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.FIRE))
		{
			return;
		}

		AttachEffectCenter(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenterIce(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.ICE))
		{
			return;
		}
		
		AttachEffectCenter(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenterPoison(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.POISON))
		{
			return;
		}
		
		AttachEffectCenter(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenterSlow(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.SLOW))
		{
			return;
		}
		
		AttachEffectCenter(effectName);
	}

	// 中心エフェクト
	public void AttachEffectCenterBlind(string effectName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		if (!Constants.GetEffectFlag(myBehavior_._param.effectFlag, EFFECT_FLAG.BLIND))
		{
			return;
		}
		
		AttachEffectCenter(effectName);
	}

	// カメラ揺れ
	public void ExecShakeCamera(string param)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		// Always requests the shake with the same fixed arguments.
		CameraManager.Get().SetShake(1.0f, 1.0f);
	}

	// SE再生
	public void ExecSound(string soundName)
	{
		if (myBehavior_ == null)
		{
			return;
		}
		
		// The sound is positioned at the character's current world position.
		SoundManager.GetSePlayer().PlaySE(soundName, myBehavior_._transform.position, 1.0f, false);
	}

	// カメラズーム初期化
	public void ExecResetZoom(string param)
	{
		if (myBehavior_ == null)
		{
			return;
		}

		CameraManager.Get().ResetZoom();
	}

	// エフェクトオフセットポジションを手前に
	public void SetEffectForeground()
	{
		effectOffset_ = GroundManager.GetOffsetEffect();
	}

	// エフェクトオフセットポジションを向こうに
	public void SetEffectBackground()
	{
		effectOffset_ = GroundManager.GetOffsetEffectBack();
	}

	// マルチモードON
	public void SetEffectMultiMode()
	{
		bEffectMultiMode_ = true;
	}

	// シングルモードON(１つしか表示できない)
	public void SetEffectSingleMode()
	{
		// Affects only later spawn calls; effects already playing are left as they are.
		bEffectMultiMode_ = false;
	}
	
	// エネミーエフェクトを回転させる
	public void SetEffectEnemyRot()
	{
		bEffectNoRotation_ = false;
	}

	// エネミーエフェクトを回転させない
	public void SetEffectEnemyNoRot()
	{
		// Forces isReverse true in ExecEffect and AttachEffectCenter, regardless of the
		// character's direction.
		bEffectNoRotation_ = true;
	}

	// エフェクトを必ず再生しきる指定
	public void SetEffectForceFinishOn()
	{
		// Stays on until SetEffectForceFinishOff or resetParameter, so every spawn in between is
		// tracked.
		bForceFinishEffect_ = true;
	}

	// エフェクトを必ず再生しきる指定を解除
	public void SetEffectForceFinishOff()
	{
		bForceFinishEffect_ = false;
	}

	// エネミーエフェクトのUVを反転させる
	public void SetEffectEnemyRotUVReverseOn()
	{
		bEffectUVChange_ = true;
	}

	// エネミーエフェクトのUVを反転させない
	public void SetEffectEnemyRotUVReverseOff()
	{
		// Passed as the last argument of SetParticleSystem in all spawn methods.
		bEffectUVChange_ = false;
	}

	public void SetEffectOffsetZ(string opt)
	{
		// Cleared first, so an unparsable string yields 0; "0.5" gives 0.5, "abc" gives 0.
		// float.TryParse follows the current culture's number format.
		fEffectOffsetZ_ = 0.0f;
		float fValue = 0.0f;
		if (float.TryParse(opt, out fValue))
		{
			fEffectOffsetZ_ = fValue;
		}
	}
	
	public void SetEffectOffsetY(string opt)
	{
		// Cleared first, so an unparsable string yields 0 instead of keeping the previous shift.
		fEffectOffsetY_ = 0.0f;
		float fValue = 0.0f;
		if (float.TryParse(opt, out fValue))
		{
			fEffectOffsetY_ = fValue;
		}
	}

	public void SetEffectScale(string opt)
	{
		// Scaling is enabled even when parsing fails; in that case the previous fEffectScale_
		// stays, which is 1.0 after resetParameter or SetEffectScaleOff. Example: "2" gives a
		// uniform scale of 2.
		bEffectScale_ = true;
		float fValue = 0.0f;
		if (float.TryParse(opt, out fValue))
		{
			fEffectScale_ = fValue;
		}
	}
	
	public void SetEffectScaleOff()
	{
		// Restores both the flag and the factor, so a later SetEffectScale with a bad string falls
		// back to 1.0.
		bEffectScale_ = false;
		fEffectScale_ = 1.0f;
	}
}
