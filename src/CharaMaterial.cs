/*
 * Drives the on-screen look of one character's skinned mesh: tints, flashes, shakes, facing and
 * visibility. Awake caches the renderer, the original mesh and texture, and a bound radius.
 * Callers request effects through the Set methods, which mostly just set fields. Update reads
 * those fields each frame, layers a status-driven material mode, a damage fade, a facing turn, a
 * position shake and two blink effects, then writes the resulting additive color once. Mesh and
 * texture swaps are queued in request fields and applied in LateUpdate, and the base tint comes
 * from GroundManager when one exists.
 */
using UnityEngine;

public class CharaMaterial : MonoBehaviour
{
	public void Awake()
	{
		this._myTransform = base.transform;
		this._renderer = base.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		this._renderer.castShadows = false;
		this._renderer.receiveShadows = false;
		this._orgMesh = this._renderer.sharedMesh;
		this._orgTexture = this._renderer.material.mainTexture;
		this._reqMesh = null;
		this._reqTexture = null;
		// Radius is half the renderer's bound height. Above 0.8 it is shrunk: 1.3 gives d = 1/1.5
		// ≈ 0.667 and a radius of about 0.867, while 3.0 hits the 0.5 floor (1.5) and then the 1.3
		// cap. Radii of 0.8 or less are kept.
		this._orgBoundRadius = this._renderer.bounds.size.y * 0.5f;
		this._newBoundRadius = this._orgBoundRadius;
		if (this._orgBoundRadius > 0.8f)
		{
			float d = Mathf.Max(1f / (1f + (this._orgBoundRadius - 0.8f)), 0.5f);
			this._newBoundRadius = Mathf.Min(this._orgBoundRadius * d, 1.3f);
		}
		this._baseColor = Color.white;
		this._blendRate = 1f;
		this._matMode = CharaMaterial.eMatMode.None;
		this._isVisible = true;
		this._visibleTimer = 0f;
		this._isBlink = false;
		this._isBone = false;
		this._isBlink2 = false;
		this._ShakeMode = CharaMaterial.eShakeMode.None;
		// Rest position that every shake offsets from and returns to.
		this._ShakeDefPos = this._myTransform.localPosition;
		if (this._myTransform.parent != null)
		{
			// With no parent this stays null; CheckMatMode, CheckSkillEnable and SetBone check for
			// that.
			this._myBehavior = this._myTransform.parent.GetComponent<CharaBehavior>();
		}
	}

	/// <summary>
	/// Returns every effect to its idle state and queues the original mesh and texture for
	/// LateUpdate. Because the rest position is read from the current local position, a call during
	/// a shake takes the shaken position as the new rest.
	/// </summary>
	public void resetCharaMaterial()
	{
		this._baseColor = Color.white;
		this._blendRate = 1f;
		this._matMode = CharaMaterial.eMatMode.None;
		this._modeCount = 0f;
		this._modeCount1 = 0f;
		this._dmgCount = 0f;
		this._dmgCountMax = 0f;
		this._dmgPoison = false;
		this._isVisible = true;
		this._visibleTimer = 0f;
		this._isBlink = false;
		this._blinkTimer = 0f;
		this._isBlink2 = false;
		this._blink2Timer = 0f;
		this._ShakeMode = CharaMaterial.eShakeMode.None;
		this._ShakeCount = 0f;
		this._ShakeCountMax = 0f;
		this._ShakeScale = 1f;
		this._ShakeDefPos = this._myTransform.localPosition;
		this._isBone = false;
		this._reqMesh = this._orgMesh;
		this._reqTexture = this._orgTexture;
		if (GroundManager.Get())
		{
			this.SetBaseColor(GroundManager.Get().GetCharaColor());
		}
		else
		{
			this.SetBaseColor(this._baseColor);
		}
	}

	public void Start()
	{
		if (GroundManager.Get())
		{
			this.SetBaseColor(GroundManager.Get().GetCharaColor());
		}
	}

	public void OnDestroy()
	{
		this._myTransform = null;
		this._renderer = null;
		this._orgMesh = null;
		this._orgTexture = null;
		this._reqMesh = null;
		this._reqTexture = null;
		this._myBehavior = null;
	}

	public void InitDirection(eCharaType type)
	{
		// 1 faces as a player, 0 as anything else. Current is snapped to target, so Update's
		// turning step, which runs only while they differ by more than 0.1, applies no rotation
		// afterwards.
		this._DirectionTarget = ((type != eCharaType.PLAYER) ? 0f : 1f);
		this._DirectionCurrent = this._DirectionTarget;
	}

	public void Update()
	{
		// flag marks that the additive color must be written this frame. col is overwritten by
		// each later effect, so blink wins over the mode color.
		bool flag = false;
		Color col = Color.black;
		// A running heal pulse is not replaced by the status check until it finishes.
		if (this._matMode != CharaMaterial.eMatMode.Heal)
		{
			CharaMaterial.eMatMode eMatMode = this.CheckMatMode();
			if (this._matMode != eMatMode)
			{
				this._matMode = eMatMode;
				// Writing black on a mode change clears the previous mode's additive tint.
				flag = true;
				col = Color.black;
				this.SetBlendColor(this._baseColor);
				this._modeCount = 0f;
			}
		}
		switch (this._matMode)
		{
		case CharaMaterial.eMatMode.ParamUp:
		{
			float num = 0.7f;
			this._modeCount += Time.deltaTime;
			if (this._modeCount > num)
			{
				this._modeCount -= num;
			}
			flag = true;
			// A half-sine pulse with a 0.7 s period. At its peak the color is (0.4, 0.35, 0, 0.5).
			col = new Color(0.8f, 0.7f, 0f, 1f) * 0.5f * Mathf.Sin(3.14159274f * this._modeCount / num);
			break;
		}
		case CharaMaterial.eMatMode.Stop:
			flag = true;
			col = Color.white * 0.5f;
			break;
		// A one-second green pulse that peaks at 0.5 green after 0.5 s, then drops to None. The
		// next frame's status check picks the mode again.
		case CharaMaterial.eMatMode.Heal:
			this._modeCount += Time.deltaTime;
			if (this._modeCount < 1f)
			{
				float num2 = Mathf.Sin(3.14159274f * this._modeCount);
				flag = true;
				col = num2 * Color.green * 0.5f;
			}
			else
			{
				this._matMode = CharaMaterial.eMatMode.None;
				flag = true;
				col = Color.black;
			}
			break;
		case CharaMaterial.eMatMode.SteelGuard:
			flag = true;
			col = Color.cyan;
			break;
		}
		if (this._dmgCount > 0f)
		{
			this._dmgCount -= Time.deltaTime;
			if (this._dmgCount > 0f)
			{
				// SetDamage starts at 0.4 with a max of 0.3, so the ratio stays 1 for the first
				// 0.1 s and then fades linearly. At 0.15 s left it is 0.5: half red, half base.
				// ignoreRate keeps the blend rate off the red part.
				float num3 = Mathf.Min(1f, this._dmgCount / this._dmgCountMax);
				if (this._dmgPoison)
				{
					this.SetBlendColor(new Color(1f, 0f, 1f, 1f) * num3 + this._baseColor * (1f - num3) * this._blendRate, true);
				}
				else
				{
					this.SetBlendColor(Color.red * num3 + this._baseColor * (1f - num3) * this._blendRate, true);
				}
			}
			else
			{
				this.SetBlendColor(this._baseColor);
			}
		}
		if (Mathf.Abs(this._DirectionCurrent - this._DirectionTarget) > 0.1f)
		{
			// Closes 10% of the remaining gap each frame, not scaled by deltaTime. The rotation is
			// rebuilt as a 45° tilt on X, then a yaw of 135° (enemy side) to 225° (player side).
			this._DirectionCurrent += (this._DirectionTarget - this._DirectionCurrent) * 0.1f;
			this._myTransform.rotation = Quaternion.identity;
			this._myTransform.Rotate(new Vector3(45f, 0f, 0f));
			this._myTransform.Rotate(new Vector3(0f, 135f + 90f * this._DirectionCurrent, 0f));
		}
		switch (this._ShakeMode)
		{
		case CharaMaterial.eShakeMode.OneShot:
			this._ShakeCount -= Time.deltaTime;
			if (this._ShakeCount > 0f)
			{
				Vector3 zero = Vector3.zero;
				// Amplitude is 0.1 × scale and decays linearly with the remaining time. The main
				// wave runs at 5000°/s, converted to radians by the constant, plus a ripple at 2%
				// strength and 13000°/s.
				float num4 = this._ShakeCount / this._ShakeCountMax;
				float num5 = 0.1f * this._ShakeScale;
				float num6 = 5000f;
				float num7 = 13000f;
				float num8 = 0.02f;
				zero.y += num5 * num4 * Mathf.Sin(num6 * 0.0174532924f * this._ShakeCount);
				zero.y += num5 * num4 * num8 * Mathf.Sin(num7 * 0.0174532924f * this._ShakeCount);
				this._myTransform.localPosition = this._ShakeDefPos + zero;
			}
			else
			{
				// On expiry the character snaps back to rest and the shake stops.
				this._myTransform.localPosition = this._ShakeDefPos;
				this._ShakeMode = CharaMaterial.eShakeMode.None;
			}
			break;
		case CharaMaterial.eShakeMode.OneShotX:
			this._ShakeCount -= Time.deltaTime;
			if (this._ShakeCount > 0f)
			{
				Vector3 zero2 = Vector3.zero;
				float num9 = this._ShakeCount / this._ShakeCountMax;
				float num10 = 0.1f * this._ShakeScale;
				float num11 = 5000f;
				float num12 = 13000f;
				float num13 = 0.02f;
				zero2.x += num10 * num9 * Mathf.Sin(num11 * 0.0174532924f * this._ShakeCount);
				zero2.x += num10 * num9 * num13 * Mathf.Sin(num12 * 0.0174532924f * this._ShakeCount);
				this._myTransform.localPosition = this._ShakeDefPos + zero2;
			}
			else
			{
				this._myTransform.localPosition = this._ShakeDefPos;
				this._ShakeMode = CharaMaterial.eShakeMode.None;
			}
			break;
		case CharaMaterial.eShakeMode.AllTime:
		{
			// The count grows without limit and never decays. This shake lasts until SetShake
			// picks another mode.
			this._ShakeCount += Time.deltaTime;
			Vector3 zero3 = Vector3.zero;
			float num14 = 0.1f * this._ShakeScale;
			float num15 = 5000f;
			float num16 = 13000f;
			float num17 = 0.02f;
			zero3.x += num14 * Mathf.Sin(num15 * 0.0174532924f * this._ShakeCount);
			zero3.x += num14 * num17 * Mathf.Sin(num16 * 0.0174532924f * this._ShakeCount);
			this._myTransform.localPosition = this._ShakeDefPos + zero3;
			break;
		}
		}
		if (this._isBlink)
		{
			float num18 = 0.5f;
			this._blinkTimer += Time.deltaTime;
			if (this._blinkTimer > num18)
			{
				this._blinkTimer -= num18;
			}
			// A 0.5 s white pulse peaking at 0.3. It is assigned after the mode color, so it
			// replaces it.
			float num19 = Mathf.Sin(this._blinkTimer / num18 * 3.14159274f);
			flag = true;
			col = Color.white * 0.3f * num19;
		}
		if (this._isBlink2)
		{
			float num20 = 0.15f;
			this._blink2Timer += Time.deltaTime;
			if (this._blink2Timer > num20)
			{
				this._blink2Timer -= num20;
				// Toggles the renderer every 0.15 s while blink2 is on.
				this._renderer.enabled = !this._renderer.enabled;
			}
		}
		else if (this._visibleTimer > 0f)
		{
			float num21 = 0.15f;
			this._visibleTimer -= Time.deltaTime;
			this._blink2Timer += Time.deltaTime;
			if (this._visibleTimer <= 0f)
			{
				this._renderer.enabled = this._isVisible;
			}
			else if (this._blink2Timer > num21)
			{
				this._blink2Timer -= num21;
				this._renderer.enabled = !this._renderer.enabled;
			}
		}
		// With no mode, blink or change, nothing is written and the last additive color stays on
		// the materials.
		if (flag)
		{
			this.SetAddColor(col);
		}
	}

	/// <summary>
	/// Priority is SteelGuard, then Stop, then ParamUp when any buff, support or chain value is
	/// active. Outside the Battle sequence, or without a behavior, the result is None.
	/// </summary>
	private CharaMaterial.eMatMode CheckMatMode()
	{
		CharaMaterial.eMatMode result = CharaMaterial.eMatMode.None;
		if (this._myBehavior != null && BattleManager.Get().GetBattleSequence() == BattleManager.eBattleSeq.Battle)
		{
			CharaStatus charaStatus = this._myBehavior._charaStatus;
			if (charaStatus.isSteelGuard())
			{
				result = CharaMaterial.eMatMode.SteelGuard;
			}
			else if (charaStatus.isStop())
			{
				result = CharaMaterial.eMatMode.Stop;
			}
			else if (this._myBehavior._param.isAbilityAttackPowerUp() || this._myBehavior._param.isAbilityDefencePowerUp() || this._myBehavior._param.chainStoryAtk > 1f || charaStatus.GetSupportAttack() > 1f || charaStatus.GetSupportGuard() > 0 || charaStatus.GetSupportRegist() != 0L || charaStatus.GetShieldRegist() != 0L || charaStatus.GetSupportFlag() != 0L || this._myBehavior._param.isBattleConditionUp() || charaStatus.GetSupportAttackNormal2() > 1f || charaStatus.GetSupportAttackSkill2() > 1f || charaStatus.GetSupportGuard2() < 1f || charaStatus.GetSupportFlag2() != 0L)
			{
				result = CharaMaterial.eMatMode.ParamUp;
			}
		}
		return result;
	}

	/// <summary>
	/// True only for a player whose job element has enough mana in the gauge for its skill cost.
	/// </summary>
	private bool CheckSkillEnable()
	{
		if (this._myBehavior != null && this._myBehavior._type == eCharaType.PLAYER)
		{
			ELEMENT_TYPE job_MANA = Constants.GetJobMana(this._myBehavior._param.jobType);
			if (InterfaceManager.Get().GetManaGagePanel().IsExistEnoughMana(job_MANA, this._myBehavior._param.skillCost))
			{
				return true;
			}
		}
		return false;
	}

	public void SetBaseColor(Color col)
	{
		this._baseColor = col;
		this.SetBlendColor(col);
	}

	public void SetBlendColor(Color col)
	{
		this.SetBlendColor(col, false);
	}

	/// <summary>
	/// Scales the color, alpha included, by _blendRate unless ignoreRate is set. For example, white
	/// at rate 0.5 becomes (0.5, 0.5, 0.5, 0.5).
	/// </summary>
	public void SetBlendColor(Color col, bool ignoreRate)
	{
		foreach (Material material in this._renderer.materials)
		{
			material.color = col * ((!ignoreRate) ? this._blendRate : 1f);
		}
	}

	public void SetAddColor(Color col)
	{
		foreach (Material material in this._renderer.materials)
		{
			// Written to each material as the shader property "_AddColor".
			material.SetColor("_AddColor", col);
		}
	}

	public void SetDamage(bool isPoison)
	{
		this._dmgCountMax = 0.3f;
		this._dmgCount = 0.4f;
		this._dmgPoison = isPoison;
	}

	/// <summary>
	/// The None mode only changes the mode, leaving position and count as they are. AllTime ignores
	/// time and keeps the current count as its phase.
	/// </summary>
	public void SetShake(CharaMaterial.eShakeMode mode, float time, float scale)
	{
		this._ShakeMode = mode;
		switch (mode)
		{
		case CharaMaterial.eShakeMode.None:
			break;
		case CharaMaterial.eShakeMode.OneShot:
		case CharaMaterial.eShakeMode.OneShotX:
			this._ShakeCount = (this._ShakeCountMax = time);
			this._ShakeScale = scale;
			break;
		case CharaMaterial.eShakeMode.AllTime:
			this._ShakeScale = scale;
			break;
		}
	}

	public CharaMaterial.eShakeMode GetShakeMode()
	{
		return this._ShakeMode;
	}

	public void SetHeal()
	{
		this._matMode = CharaMaterial.eMatMode.Heal;
		this._modeCount = 0f;
	}

	/// <summary>
	/// Takes effect at once and starts Update's one-second flicker. Passing the current value does
	/// nothing.
	/// </summary>
	public void SetVisible(bool flag)
	{
		if (this._isVisible != flag)
		{
			this._renderer.enabled = flag;
			this._isVisible = flag;
			this._visibleTimer = 1f;
		}
	}

	/// <summary>
	/// Same as SetVisible but with no flicker; it also cancels any flicker in progress.
	/// </summary>
	public void SetVisibleForce(bool flag)
	{
		if (this._isVisible != flag)
		{
			this._renderer.enabled = flag;
			this._isVisible = flag;
			this._visibleTimer = 0f;
		}
	}

	public void SetDirection(eCharaType type)
	{
		this._DirectionTarget = ((type != eCharaType.PLAYER) ? 0f : 1f);
	}

	public eCharaType GetDirection()
	{
		// Read from the target rather than the eased current value, split at 0.5.
		return (((double)this._DirectionTarget <= 0.5) ? eCharaType.ENEMY : eCharaType.PLAYER);
	}

	public void SetBlink(bool enable)
	{
		this._isBlink = enable;
		if (this._isBlink)
		{
			this._blinkTimer = 0f;
		}
		else
		{
			// Turning blink off clears the additive tint, because Update stops writing it.
			this.SetAddColor(Color.black);
		}
	}

	public void SetBlink2(bool enable)
	{
		this._isBlink2 = enable;
		if (this._isBlink2)
		{
			this._blink2Timer = 0f;
		}
		else
		{
			// Turning it off leaves the renderer matching the logical visibility.
			this._renderer.enabled = this._isVisible;
		}
	}

	/// <summary>
	/// Swaps queued by SetBone or resetCharaMaterial are applied here, after Update, and then
	/// cleared; null means nothing is pending.
	/// </summary>
	public void LateUpdate()
	{
		if (this._reqMesh != null)
		{
			this._renderer.sharedMesh = this._reqMesh;
			this._reqMesh = null;
		}
		if (this._reqTexture != null)
		{
			this._renderer.material.mainTexture = this._reqTexture;
			this._reqTexture = null;
		}
	}

	/// <summary>
	/// Acts only when the state actually changes. Both directions queue the swap and play the same
	/// flash effect at the character's position plus the effect offset, sized by its body scale.
	/// </summary>
	public void SetBone(bool enable)
	{
		if (enable && !this._isBone)
		{
			this._isBone = true;
			this._reqMesh = BattleEffectManager.Get().getBoneMesh();
			this._reqTexture = BattleEffectManager.Get().getBoneTexture();
			if (this._myBehavior != null)
			{
				Vector3 eff_POS = this._myBehavior._transform.position + GroundManager.GetOffsetEffect();
				Vector3 localScale = this._myBehavior._bodyTransform.localScale;
				BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_PostFlash", eff_POS, localScale);
			}
		}
		else if (!enable && this._isBone)
		{
			this._isBone = false;
			this._reqMesh = this._orgMesh;
			this._reqTexture = this._orgTexture;
			if (this._myBehavior != null)
			{
				Vector3 eff_POS2 = this._myBehavior._transform.position + GroundManager.GetOffsetEffect();
				Vector3 localScale2 = this._myBehavior._bodyTransform.localScale;
				BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_PostFlash", eff_POS2, localScale2);
			}
		}
	}

	public void SetBlendRate(float rate)
	{
		this._blendRate = rate;
		// Reapplies the base color so the new rate shows at once.
		this.SetBlendColor(this._baseColor);
	}

	public float GetBoundsRadius()
	{
		return this._newBoundRadius;
	}

	public float GetOrgBoundsRadius()
	{
		return this._orgBoundRadius;
	}

	private Transform _myTransform;

	private SkinnedMeshRenderer _renderer;

	private Mesh _orgMesh;

	private Texture _orgTexture;

	private Mesh _reqMesh;

	private Texture _reqTexture;

	private float _orgBoundRadius;

	/// <summary>
	/// Compressed radius computed in Awake; the uncompressed one is kept in _orgBoundRadius.
	/// </summary>
	private float _newBoundRadius;

	private CharaBehavior _myBehavior;

	private Color _baseColor;

	private float _blendRate;

	private CharaMaterial.eMatMode _matMode;

	private float _modeCount;

	private float _modeCount1;

	private float _dmgCount;

	private float _dmgCountMax;

	private bool _dmgPoison;

	private bool _isVisible;

	private float _visibleTimer;

	private bool _isBlink;

	private bool _isBone;

	private float _blinkTimer;

	private bool _isBlink2;

	private float _blink2Timer;

	/// <summary>
	/// Eased facing value between 0 (enemy side) and 1 (player side).
	/// </summary>
	private float _DirectionCurrent;

	private float _DirectionTarget;

	private CharaMaterial.eShakeMode _ShakeMode;

	private float _ShakeCount;

	private float _ShakeCountMax;

	private float _ShakeScale;

	private Vector3 _ShakeDefPos;

	/// <summary>
	/// Heal is entered only through SetHeal. The other modes come from CheckMatMode.
	/// </summary>
	private enum eMatMode
	{
		None,
		ParamUp,
		Stop,
		Heal,
		SteelGuard
	}

	public enum eShakeMode
	{
		None,
		OneShot,
		AllTime,
		OneShotX
	}
}
