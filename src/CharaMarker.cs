/*
 * Draws and animates a job-colored frame marker under one character, and draws range markers on
 * the battlefield for that character's job range or for the range of the skill it would use next.
 * Awake creates the frame marker and picks its color, Start sets its height, and Update runs the
 * blink animation that SetBlink turns on and off. DispJobRange and DispSkillRange build range
 * markers. DispSkillRange_Update then moves or rebuilds the skill markers on later calls, using
 * the skill stored by DispSkillRange. All skill-range state is static and shared by every
 * instance, so only one character's skill range exists at a time, and ClearRangeMark removes it
 * for everyone.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharaMarker : MonoBehaviour {

	private const float _blinkTime = 0.5f;	// 点滅の周期
	private const float _scaleTime = 0.2f;	// 点滅前の拡大にかかる時間

	/// <summary>
	/// Filled from the same GameObject in Awake; every other method reads its transform, params and
	/// status through it.
	/// </summary>
	private CharaBehavior _myBehavior;
	private Transform _markerTransform;
	/// <summary>
	/// Taken from Renderer.material, which gives the marker its own material instance, so
	/// recoloring one marker leaves other markers that share the prefab unchanged.
	/// </summary>
	private Material _markerMaterial;
	private Color _baseColor;
	private Vector3 _baseScale;
	/// <summary>
	/// Counts down in seconds while blinking: values above _blinkTime are the scale-in phase,
	/// values from _blinkTime down to zero are one pulse.
	/// </summary>
	private float _blinkCounter;
	private bool _blinkFlag;

	/// <summary>
	/// Holds the one marker made for skills that need a single shape; DispSkillRange_Update moves
	/// it, and it stays null for skills that only use the list.
	/// </summary>
	private static Transform s_skillRangeMarker = null;
	/// <summary>
	/// Holds one marker per tile or per target for multi-marker skills; DispSkillRange_Update may
	/// swap in a new list, so code must not keep a reference to the old one.
	/// </summary>
	private static List<Transform> s_skillRangeMarkerList = new List<Transform> ();
	/// <summary>
	/// The skill set by the last DispSkillRange call; DispSkillRange_Update does nothing while it
	/// is null.
	/// </summary>
	private static bhSkillUtil s_lastSkillUtil = null;

	public void Awake () {
		_myBehavior = GetComponent<CharaBehavior>();

		Vector3 pos = transform.position;
		// The marker is spawned at the character's position and then parented to it, so it follows
		// the character from then on.
		GameObject markerPrefab = (GameObject)Instantiate(Resources.Load("Effect/Prefab/eff_framemarker"), pos, Quaternion.identity);
		_markerTransform = markerPrefab.transform;
		_markerTransform.parent = _myBehavior._transform;

		Renderer mr = markerPrefab.renderer;
		_markerMaterial = mr.material;
		// Red is the fallback color, kept only when the job type matches none of the cases below.
		_baseColor = new Color(1f, 0f, 0f, 1f);

		_baseScale = _markerTransform.localScale;

		switch( _myBehavior._param.jobType ) {
			case JOB_TYPE.WARRIOR :		_baseColor = new Color( 0.902f, 0.176f, 0.176f, 1f );	break;
			case JOB_TYPE.ARCHERY :		_baseColor = new Color( 0.804f, 0.725f, 0.118f, 1f );	break;
			case JOB_TYPE.WIZARD :		_baseColor = new Color( 0.588f, 0.275f, 0.843f, 1f );	break;
			case JOB_TYPE.HEALER :		_baseColor = new Color( 0.255f, 1f, 0.255f, 1f );		break;
			case JOB_TYPE.SHIELD :		_baseColor = new Color( 0f, 0.176f, 1f, 1f );			break;
			default :					break;
		}
		_markerMaterial.color = _baseColor;

		// Any character spawning clears the shared skill reference, so a pending
		// DispSkillRange_Update becomes a no-op until DispSkillRange runs again.
		s_lastSkillUtil = null;

	}

	public virtual void Start () {
		_blinkCounter = 0f;
		_blinkFlag = false;

		Vector3 pos = _markerTransform.position;
		// Each character gets its own small height from its index: index 0 gives 0.01 and index 2
		// gives 0.03, so markers of different characters never sit at the same height.
		pos.y = 0.01f * ( _myBehavior._index + 1 );
		_markerTransform.position = pos;
	}

	public void OnDestroy () {
		_myBehavior = null;
		_markerTransform = null;
		_markerMaterial = null;
		// Clears the shared skill for all instances, so destroying any character stops skill-range
		// updates until the next DispSkillRange.
		s_lastSkillUtil = null;
	}

	public void Update () {
		if( _blinkFlag == true ) {
			_blinkCounter -= Time.deltaTime;
			// The scale-in phase runs only once after SetBlink(true); once the counter reaches
			// zero it is reset to _blinkTime, so later cycles repeat only the pulse phase.
			if( _blinkCounter > 0f ) {
				if( _blinkCounter > _blinkTime ) {
					// t goes from 1 down to 0 over _scaleTime. With the counter at 0.6, t = (0.6 -
					// 0.5) / 0.2 = 0.5 and the scale is 1 + 1.5 = 2.5 times the base, shrinking
					// toward 1x.
					float t = ( _blinkCounter - _blinkTime ) / _scaleTime;
					_markerTransform.localScale = _baseScale * ( 1f + ( t * 3f ) );
				} else {
					// ws rises from 0 to 1 and falls back to 0 over one _blinkTime. At counter
					// 0.25, ws = sin(π/2) = 1, so the color gains half of white and the scale
					// drops to 0.9 times the base.
					float ws = Mathf.Sin( _blinkCounter / _blinkTime * Mathf.PI );
					_markerMaterial.color = _baseColor + ( Color.white * ws * 0.5f );
					_markerTransform.localScale = _baseScale * ( 1f - ( ws * 0.1f ) );
				}
			} else {
				// On the wrap frame no color or scale is written; the next frame continues from
				// the start of a pulse.
				_blinkCounter = _blinkTime;
			}
		}
	}

	public void SetBlink( bool flag ) {
		_blinkFlag = flag;
		if( _blinkFlag == true ) {
			// Starting at 1.4 × 0.5 = 0.7 leaves 0.2 seconds, exactly _scaleTime, above _blinkTime
			// for the scale-in phase before the first pulse.
			_blinkCounter = _blinkTime * 1.4f;
		} else {
			_blinkCounter = 0f;
			// Stopping restores the base color and scale at once, so a marker stopped mid-pulse
			// does not stay brightened or shrunk.
			_markerMaterial.color = _baseColor;
			_markerTransform.localScale = _baseScale;
		}
	}

	public void SetVisible( bool flag ) {
		// Blinking is stopped first so a marker hidden and shown again comes back at base color
		// and scale.
		SetBlink( false );
		_markerTransform.gameObject.SetActive( flag );
	}

	// ジョブ範囲
	public void DispJobRange ( Vector3 pos, GameObject ResourceSquare, GameObject ResourceCircle, bool snapGrid, float time ) {

		// Removes every existing range marker, including any skill-range markers, before drawing
		// the job range.
		ClearRangeMark();

		Vector3 adjustPos = Vector3.zero;
		Transform parentTransform = _myBehavior._transform;
		// With snapping, the marker goes to the center of the ground cell containing pos and is
		// left unparented, so its local position is a world position. Without snapping, pos is
		// ignored and the marker is centered on the character as its child.
		if( snapGrid == true ) {
			int gx = GroundManager.GetGroundX( pos.x );
			int gz = GroundManager.GetGroundZ( pos.z );
			adjustPos = GroundManager.GetPos( gx, gz );
			parentTransform = null;
		}

		switch( _myBehavior._param.jobType ) {
			case JOB_TYPE.WARRIOR:
			case JOB_TYPE.SHIELD: {
				float coef = Constants.WARRIOR_RADIUS;
				GameObject obj = (GameObject)Instantiate( ResourceCircle );
				Transform objTransform = obj.transform;
				objTransform.parent = parentTransform;
				objTransform.localPosition = adjustPos;
				// The circle prefab is scaled by diameter, so the radius constant is doubled; a Y
				// scale of 0 flattens it onto the ground.
				objTransform.localScale = new Vector3( coef * 2f, 0f, coef * 2f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.8f );
				obj.tag = "RangeMark";
				// A positive time plays the fade animation and destroys the marker after that many
				// seconds; zero or less keeps it until ClearRangeMark.
				if( time > 0f ) {
					obj.animation.Play("grid_fadeout");
					Destroy( obj, time );
				}
			} break;
			case JOB_TYPE.ARCHERY:
			case JOB_TYPE.WIZARD: {
				GameObject obj = (GameObject)Instantiate( ResourceSquare );
				Transform objTransform = obj.transform;
				objTransform.parent = parentTransform;
				float widthXscale = 1f;
				float zscale = 1f;
				// The width or depth is only adjusted while the character's status is at its
				// minimum or maximum.
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				// Parented: the X size and offset are divided by the body-radius factor, so with r
				// = 2 they are halved. Snapped and unparented: the Z depth is multiplied by r
				// instead.
				if( ( parentTransform != null ) && ( scaleEffect == true ) ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
					zscale = 1f;
				} else if( ( parentTransform == null ) && ( scaleEffect == true ) ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f;
					zscale = r;
				}
				// The rectangle's center is shifted 3.75 units toward -x before scaling; with
				// adjustPos.x = 0 and r = 2 on a parented marker, the center is at -1.875.
				objTransform.localPosition = new Vector3( ( adjustPos.x - 3.75f ) * widthXscale, adjustPos.y, adjustPos.z );
				objTransform.localScale = new Vector3( GroundManager.groundWidth * 1.5f * widthXscale, 0f, 1.5f * zscale );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.8f );
				obj.tag = "RangeMark";
				if( time > 0f ) {
					obj.animation.Play("grid_fadeout");
					Destroy( obj, time );
				}
			} break;
			case JOB_TYPE.HEALER: {
				GameObject obj = (GameObject)Instantiate( ResourceCircle );
				if( obj != null ) {
					// The healer circle's diameter is twice the heal radius from the healer
					// parameters, not a shared constant.
					BattleParam.sHealerParam param = _myBehavior._param.getHealerParam();
					float healRadius = param._healRadius;
					Transform objTransform = obj.transform;
					objTransform.parent = parentTransform;
					objTransform.localPosition = adjustPos;
					objTransform.localScale = new Vector3( healRadius * 2f, 0f, healRadius * 2f );
					obj.renderer.material.color = new Color( 0f, 0.17f, 0f, 0.8f );
					obj.tag = "RangeMark";
					if( time > 0f ) {
						obj.animation.Play("grid_fadeout");
						Destroy( obj, time );
					}
				}
			} break;
		}
	}

	// スキル範囲
	public void DispSkillRange( GameObject ResourceSquare, GameObject ResourceCircle ) {

		// Clearing also sets s_lastSkillUtil to null, so any failure below leaves nothing for
		// DispSkillRange_Update to refresh.
		ClearRangeMark();
		s_lastSkillUtil = null;

		BattleParam btlPrm = _myBehavior._param;

		bhSkillUtil skill_util = null;
		// With no boss pattern, the character's active skill is shown; otherwise the first usable
		// skill of the pattern is shown.
		BattleBossPattern pattern = bhExAttack.think_attack( btlPrm, showExSkillList:true );

		if( pattern == null ) {
			SKILL_TYPE skill = (SKILL_TYPE)btlPrm.atvSkillID;
			skill_util = bhSkillUtil.initializeSkillUtil( skill );

			if( skill_util != null ) {
				skill_util.initialize_param( skill, _myBehavior);
			}
		} else {
			List<BattleBossSkill> skil_list = pattern.getListBattleBossSkill();
			if( skil_list.Count > 0 ) {
				foreach( BattleBossSkill wk in skil_list ) {
					// Null entries and PCOMMAND skills are skipped; the loop stops at the first
					// other entry, even if that entry's skill util cannot be created.
					if( wk == null ) { continue; }
					
					SKILL_TYPE skill = (SKILL_TYPE)wk.skillid0;
					if( skill == SKILL_TYPE.PCOMMAND ) { continue; }
					
					skill_util = bhSkillUtil.initializeSkillUtil( skill );
					if( skill_util != null ) {
						skill_util.initialize_ExAttack( _myBehavior, wk );
					}

					break;		// 最初の１個でよい
				}
			}
		}

		if( skill_util != null ) {
			// Stored only when a skill util exists, so DispSkillRange_Update always works on the
			// same skill this call displayed.
			s_lastSkillUtil = skill_util;			// 生成ごとの更新用に保持

			internal_disp_skill_range ( ResourceSquare, ResourceCircle, btlPrm, skill_util );
		}
	}

	/// <summary>
	/// Builds the shapes for one skill type. Each shape is tagged "RangeMark" so ClearRangeMark can
	/// find it, and is stored in either s_skillRangeMarker or s_skillRangeMarkerList for
	/// DispSkillRange_Update. Skill types with no case draw nothing.
	/// </summary>
	private void internal_disp_skill_range ( GameObject ResourceSquare, GameObject ResourceCircle, BattleParam btlPrm, bhSkillUtil skill_util ) {
		Transform rangeTransform = null;
		
		switch( skill_util.SkillType ) {
			case SKILL_TYPE.SUMMON : {
				// The three params are OR-ed into one cell mask; bit i marks cell i in row-major
				// order, and the loop stops once no bits remain or every cell has been checked.
				for( int bits = (int)skill_util.skillparam2 | (int)skill_util.skillparam4 | (int)skill_util.skillparam6, i = 0; bits != 0 && i < ( GroundManager.groundWidth * GroundManager.groundDepth ); ++ i ) {
					int chk = bits & 1;
					bits >>= 1;
					if( chk != 0 ) {
						GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
						rangeTransform = obj.transform;
						// Splits the bit index into a cell: with a ground width of 3, bit 4 maps
						// to x = 1 and z = 1.
						int x = i % GroundManager.groundWidth;
						int z = (int)( i / GroundManager.groundWidth );
						rangeTransform.position = GroundManager.GetPos ( x, z );
						rangeTransform.localScale = new Vector3 ( 1.5f, 0f, 1.5f );
						obj.renderer.material.color =  new Color ( 0.54f, 0.08f, 0.08f, 0.5f );
						obj.tag = "RangeMark";
						
						s_skillRangeMarkerList.Add ( rangeTransform );
					}
				}
			} break;
			case SKILL_TYPE.ATTACK_NORMAL :
			case SKILL_TYPE.ATTACK_REPEAT :
			case SKILL_TYPE.ATTACK_CURSE :
			case SKILL_TYPE.ARMOR_BREAK :
			case SKILL_TYPE.KNUCKLE_RUSH :
			case SKILL_TYPE.ATTACK_THROW : {
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = Vector3.zero;
				// Radius is the base attack radius times the status multiplier; the circle is
				// scaled by diameter.
				float atkRadius = btlPrm.attackRadius * btlPrm.statusAtkRadius;
				rangeTransform.localScale = new Vector3( atkRadius * 2f, 0f, atkRadius * 2f );		// 直径
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.ATTACK_DASH : {
				float widthXscale = 1f;
				// Same body-radius correction as the job range: while status is at minimum or
				// maximum, X lengths are divided by statusBodyRadius.
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( scaleEffect == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				float dash = skill_util.skillparam2;			// 二重取得になるが最新の値が使いたいため再取得
				// Adds 1.5 to the dash distance. With dash 3 and no correction, the bar is 4.5
				// long and centered at -2.25, so it runs from the character to -4.5 along x.
				float adjustDash = ( dash + 1.5f ) * widthXscale;
				rangeTransform.localPosition = new Vector3 ( -adjustDash * 0.5f, 0f, 0f );
				rangeTransform.localScale = new Vector3( adjustDash, 0f, 1.5f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.ATTACK_AREA :
			case SKILL_TYPE.DAMAGED_ATTACK : {
				float widthXscale = 1f;
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( scaleEffect == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = Vector3.zero;
				float param = skill_util.skillparam2;			// 二重取得になるが最新の値が使いたいため再取得
				// skillparam2 is read as a radius and doubled to a diameter, then corrected for
				// body radius.
				float atkParam = param * 2f * widthXscale;
				rangeTransform.localScale = new Vector3( atkParam, 0f, atkParam );		// 直径
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.SHOOT_NORMAL :
			case SKILL_TYPE.SHOOT_BACK :
			case SKILL_TYPE.DAMAGED_SHOOT :
			case SKILL_TYPE.SHOOT_CURSE :
			case SKILL_TYPE.MAGIC_CIRCLE :
			case SKILL_TYPE.SHOOT_REPEAT :
			case SKILL_TYPE.SHOOT_SPREAD :
			case SKILL_TYPE.SHOOT_HEAL : {
				float widthXscale = 1f;
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( scaleEffect == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				// The 9-wide bar is centered at -3.75, so without correction it spans from +0.75
				// to -8.25 along x in the character's local space.
				rangeTransform.localPosition = new Vector3 ( -7.5f * widthXscale * 0.5f, 0f, 0f );
				rangeTransform.localScale = new Vector3 ( 9f * widthXscale, 0f, 1.5f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.HEAL_ALL :
			case SKILL_TYPE.SUPPORT_ALL :
			case SKILL_TYPE.SHIELD_ALL :
			case SKILL_TYPE.ADDITION_ALL :
			case SKILL_TYPE.REGENERATION_ALL :
			case SKILL_TYPE.HEAL_POWER :
			case SKILL_TYPE.HEAL_DEFENSE :
			case SKILL_TYPE.HEAL_STRENGTH : {
				List<CharaBehavior> listPlayer = BattleManager.Get().GetMemberList( eCharaType.PLAYER );
				Color col = new Color ( 0f, 0.5f, 0f, 0.8f );
				Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
				// One circle per player, each parented to that player so it follows them; all go
				// in the list.
				listPlayer.ForEach( (CharaBehavior chr) => {
					GameObject work = (GameObject)GameObject.Instantiate ( ResourceCircle );
					Transform work_tr = work.transform;
					work_tr.parent = chr._transform;
					work_tr.localPosition = Vector3.zero;
					work_tr.localScale = vec_scale;
					work.renderer.material.color = col;
					work.tag = "RangeMark";
					
					s_skillRangeMarkerList.Add ( work_tr );
				});
			} break;
			case SKILL_TYPE.LOCKED_SUPPORT :
			case SKILL_TYPE.LOCKED_HEAL : {
				List<CharaBehavior> listPlayer = BattleManager.Get().GetMemberList( eCharaType.PLAYER );
				Color col = new Color ( 0f, 0.5f, 0f, 0.8f );
				Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
				listPlayer.ForEach( (CharaBehavior chr) => {
					// Same as the all-player case, but the caster itself gets no circle.
					if( chr != _myBehavior ) {
						GameObject work = (GameObject)GameObject.Instantiate ( ResourceCircle );
						Transform work_tr = work.transform;
						work_tr.parent = chr._transform;
						work_tr.localPosition = Vector3.zero;
						work_tr.localScale = vec_scale;
						work.renderer.material.color = col;
						work.tag = "RangeMark";
						
						s_skillRangeMarkerList.Add ( work_tr );
					}
				});
			} break;
			case SKILL_TYPE.HEAL_OWN :
			case SKILL_TYPE.SUPPORT_OWN :
			case SKILL_TYPE.SHIELD_OWN :
			case SKILL_TYPE.DAMAGED_SUPPORT :
			case SKILL_TYPE.ADDITION_OWN : {
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = Vector3.zero;
				rangeTransform.localScale = new Vector3 ( 1.5f, 0f, 1.5f );
				obj.renderer.material.color = new Color ( 0f, 0.5f, 0f, 0.8f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.ATTACK_FRONT : {
				float widthXscale = 1f;
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( scaleEffect == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				// Length comes from skillparam2 and width from skillparam3, both corrected for
				// body radius; the bar is shifted by half its length so one end sits at the
				// character.
				float param2 = skill_util.skillparam2 * widthXscale;
				float param3 = skill_util.skillparam3 * widthXscale;
				rangeTransform.localPosition = new Vector3( - param2 * 0.5f, 0f, 0f );
				rangeTransform.localScale = new Vector3( param2, 0, param3 );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.ATTACK_ALL :
			case SKILL_TYPE.SHOOT_RANDOM :
			case SKILL_TYPE.LOCKED_MAGNET :
			case SKILL_TYPE.SHOOT_TARGET : {
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				// Not parented, so these local values are world coordinates: a fixed 10.5 by 4.5
				// area that does not depend on the caster.
				rangeTransform.localPosition = new Vector3 ( 3.75f, 0, 2.25f );
				rangeTransform.localScale = new Vector3 ( 10.5f, 0f, 4.5f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.LOCKED_CURSE : {
				List<CharaBehavior> listEnemy = BattleManager.Get().GetMemberList( eCharaType.ENEMY );
				Color col = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
				foreach( CharaBehavior enm in listEnemy ) {
					GameObject work = (GameObject)GameObject.Instantiate( ResourceCircle );
					Transform work_tr = work.transform;
					work_tr.parent = enm._transform;
					work_tr.localPosition = Vector3.zero;
					work_tr.localScale = vec_scale;
					work.renderer.material.color = col;
					work.tag = "RangeMark";

					s_skillRangeMarkerList.Add ( work_tr );
				}
			} break;
			case SKILL_TYPE.CREATE_TRAP :
			case SKILL_TYPE.CREATE_WALL : {
				// Marks the ground cell one step toward -x from the character's cell; left
				// unparented, so DispSkillRange_Update recomputes it as the character moves.
				int x = _myBehavior.GroundX() - 1;
				int z = _myBehavior.GroundZ();
				Vector3 pos = GroundManager.GetPos( x, z );
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.position = pos;
				rangeTransform.localScale = new Vector3( 1.5f, 0f, 1.5f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.HEAL_WEAK : {
				List<CharaBehavior> listPlayer = BattleManager.Get().GetMemberList( eCharaType.PLAYER );
				CharaBehavior tgt = null;
				float minRate = 1f;
				listPlayer.ForEach( (CharaBehavior cb) => {
					// The first player is always taken. After that, a lower hp ratio wins, and on
					// an equal ratio the player further toward -x wins. Two players at 0.5, at x =
					// 2 and x = -1, give the one at -1.
					bool override_best = ( tgt == null );
					float rate = cb._param.hp * cb._param.inv_hpMax;
					if( !override_best && rate < minRate ) {
						override_best = true;
					}
					if( !override_best && rate == minRate ) {
						if( cb._transform.position.x < tgt._transform.position.x ) {
							override_best = true;
						}
					}
					
					if( override_best ) {
						tgt = cb;
						minRate = rate;
					}
				});
				
				if( tgt != null ) {
					Color col = new Color ( 0f, 0.5f, 0f, 0.8f );
					Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
					GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
					rangeTransform = obj.transform;
					rangeTransform.parent = tgt.transform;
					rangeTransform.localPosition = Vector3.zero;
					rangeTransform.localScale = vec_scale;
					obj.renderer.material.color = col;
					obj.tag = "RangeMark";
					
					s_skillRangeMarker = rangeTransform;
				}
			} break;
			case SKILL_TYPE.ATTACK_HIGHJUMP : {
				Transform tr = _myBehavior._transform;
				// Players offset toward -x and everyone else toward +x. A player at x = 2 with
				// skillparam2 = 3 lands at -1, and the result is then clamped to the ground's X
				// range.
				int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
				float value = skill_util.skillparam2 * coef;
				Vector3 pos = tr.position;
				pos.x += value;
				float min = GroundManager.GetPosXMin();
				float max = GroundManager.GetPosXMax();
				if( pos.x < min ) {
					pos.x = min;
				} else if( pos.x > max ) {
					pos.x = max;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.position = pos;
				float atkRadius = btlPrm.attackRadius * btlPrm.statusAtkRadius;
				rangeTransform.localScale = new Vector3 ( atkRadius * 2f, 0f, atkRadius * 2f );		// 直径
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.FALL_AREA : {
				Transform parent_tr = _myBehavior._transform;
				int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
				float value = skill_util.skillparam3 * coef;
				Vector3 spawnPos = parent_tr.position;
				spawnPos.x += value;
				float min = GroundManager.GetPosXMin();
				float max = GroundManager.GetPosXMax();
				if( spawnPos.x < min ) {
					spawnPos.x = min;
				} else if( spawnPos.x > max ) {
					spawnPos.x = max;
				}
				// skillparam4 and skillparam5 stretch the circle along X and Z; a value of zero
				// counts as 1 so the circle never collapses.
				float xcoef = skill_util.skillparam4;
				float zcoef = skill_util.skillparam5;
				if( Mathf.Abs( xcoef ) <= float.Epsilon ) { xcoef = 1f; }
				if( Mathf.Abs( zcoef ) <= float.Epsilon ) { zcoef = 1f; }
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.position = spawnPos;
				float atkParam = skill_util.skillparam2;
				rangeTransform.localScale = new Vector3 ( atkParam * 2f * xcoef, 0f, atkParam * 2f * zcoef );		// 直径
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.SHOOT_FRONT : {
				Transform parent_tr = _myBehavior._transform;
				int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
				float offset = skill_util.skillparam2 * coef;
				Vector3 spawnPos = parent_tr.position;
				spawnPos.x += offset;
				float minZ = GroundManager.GetPosZMin();
				float maxZ = GroundManager.GetPosZMax();
				// The column is placed halfway between the ground's Z limits and stretched over
				// the full ground depth, so only its X position follows the caster.
				spawnPos.z = ( minZ + maxZ ) * 0.5f;
				float minX = GroundManager.GetPosXMin();
				float maxX = GroundManager.GetPosXMax();
				if( spawnPos.x < minX ) {
					spawnPos.x = minX;
				} else if( spawnPos.x > maxX ) {
					spawnPos.x = maxX;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.position = spawnPos;
				rangeTransform.localScale = new Vector3 ( 1.5f, 0f, 1.5f * GroundManager.groundDepth );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.SNIPE_AREA : {
				// Same cell-mask layout as SUMMON, but the mask comes from skillparam2 alone.
				for( int bits = (int)skill_util.skillparam2, i = 0; bits != 0 && i < ( GroundManager.groundWidth * GroundManager.groundDepth ); ++ i ) {
					int chk = bits & 1;
					bits >>= 1;
					if( chk != 0 ) {
						GameObject work = (GameObject)GameObject.Instantiate ( ResourceSquare );
						rangeTransform = work.transform;
						int x = i % GroundManager.groundWidth;
						int z = (int)( i / GroundManager.groundWidth );
						rangeTransform.position = GroundManager.GetPos ( x, z );
						rangeTransform.localScale = new Vector3 ( 1.5f, 0f, 1.5f );
						work.renderer.material.color =  new Color ( 0.54f, 0.08f, 0.08f, 0.5f );
						work.tag = "RangeMark";
						
						s_skillRangeMarkerList.Add ( rangeTransform );
					}
				}
			} break;
			case SKILL_TYPE.STEEL_GUARD : {
				// With a nonzero skillparam2, every player gets a circle. These circles are stored
				// in neither static, so only ClearRangeMark's tag search removes them.
				bool is_all = ( (int)skill_util.skillparam2 ) != 0;
				if( is_all ) {
					List<CharaBehavior> listPlayer = BattleManager.Get().GetMemberList( eCharaType.PLAYER );
					Color col = new Color ( 0f, 0.5f, 0f, 0.8f );
					Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
					listPlayer.ForEach( (CharaBehavior chr) => {
						GameObject work = (GameObject)GameObject.Instantiate ( ResourceCircle );
						Transform work_tr = work.transform;
						work_tr.parent = chr._transform;
						work_tr.localPosition = Vector3.zero;
						work_tr.localScale = vec_scale;
						work.renderer.material.color = col;
						work.tag = "RangeMark";
					});
				} else {
					GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
					rangeTransform = obj.transform;
					rangeTransform.parent = _myBehavior._transform;
					rangeTransform.localPosition = Vector3.zero;
					rangeTransform.localScale = new Vector3 ( 1.5f, 0f, 1.5f );
					obj.renderer.material.color = new Color ( 0f, 0.5f, 0f, 0.8f );
					obj.tag = "RangeMark";
					
					s_skillRangeMarker = rangeTransform;
				}
			} break;
			case SKILL_TYPE.SHOOT_SET : {
				float widthXscale = 1f;
				bool scaleEffect = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( scaleEffect == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				float param = ( skill_util.skillparam2 + 0.75f ) * widthXscale;
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = new Vector3 ( -( param ) * 0.5f, 0f, 0f );
				rangeTransform.localScale = new Vector3 ( param, 0f, 1.5f );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.ATTACK_BREATH : {
				// s_skillRangeMarkerはnullのまま
			} break;
			case SKILL_TYPE.SHOOT_DOUBLE : {
				float widthXscale = 1f;
				bool liScale = ( _myBehavior._charaStatus.isMinimum() || _myBehavior._charaStatus.isMaximum() );
				if( liScale == true ) {
					float r = _myBehavior._param.statusBodyRadius;
					widthXscale = 1f / r;
				}
				// An empty parent holds the two bars, and only the parent is tagged and stored.
				// Destroying it also destroys the untagged child bars.
				GameObject manager = new GameObject( string.Empty );
				manager.tag = "RangeMark";
				rangeTransform = manager.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = Vector3.zero;
				rangeTransform.localScale = Vector3.one;

				GameObject work = (GameObject)GameObject.Instantiate ( ResourceSquare );
				Transform work_tr = work.transform;
				work_tr.parent = rangeTransform;
				// The two 9-wide bars sit at +1.5 and -1.5 along Z times the correction, one on
				// each side of the character.
				work_tr.localPosition = new Vector3 ( -7.5f * widthXscale * 0.5f, 0f, 1.5f * widthXscale );
				work_tr.localScale = new Vector3 ( 9f * widthXscale, 0f, 1.5f );
				work.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				
				GameObject work2 = (GameObject)GameObject.Instantiate ( ResourceSquare );
				Transform work2_tr = work2.transform;
				work2_tr.parent = rangeTransform;
				work2_tr.localPosition = new Vector3 ( -7.5f * widthXscale * 0.5f, 0f, -1.5f * widthXscale );
				work2_tr.localScale = new Vector3 ( 9f * widthXscale, 0f, 1.5f );
				work2.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.DAMAGE_AREA : {
				// skillparam2 packs three two-digit fields read in tenths. For 152030, x offset =
				// 30 × 0.1 = 3.0, Z depth = 20 × 0.1 = 2.0 and width = 15 × 0.1 = 1.5. Only depth
				// and width are made absolute.
				float param_x = (int)skill_util.skillparam2 % 100 * 0.1f;	// 2桁分を切り出し
				float param_z = Mathf.Abs ( (int)skill_util.skillparam2 /   100 % 100 * 0.1f );
				float param_width = Mathf.Abs ( (int)skill_util.skillparam2 / 10000 % 100 * 0.1f );
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
				rangeTransform = obj.transform;
				rangeTransform.parent = _myBehavior._transform;
				rangeTransform.localPosition = new Vector3 ( -param_x, 0f, 0f );
				rangeTransform.localScale = new Vector3 ( param_width, 0f, param_z );
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.BOMB_THROW : {
				Transform tr = _myBehavior._transform;
				int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
				float value = skill_util.skillparam2 * coef;
				Vector3 pos = tr.position;
				pos.x += value;
				float min = GroundManager.GetPosXMin();
				float max = GroundManager.GetPosXMax();
				if( pos.x < min ) {
					pos.x = min;
				} else if( pos.x > max ) {
					pos.x = max;
				}
				GameObject obj = (GameObject)GameObject.Instantiate ( ResourceCircle );
				rangeTransform = obj.transform;
				rangeTransform.position = pos;
				// Unlike HIGHJUMP, the landing circle uses a fixed radius of 0.65 (diameter 1.3)
				// rather than the character's attack radius.
				float atkRadius = 0.65f;
				rangeTransform.localScale = new Vector3 ( atkRadius * 2f, 0f, atkRadius * 2f );		// 直径
				obj.renderer.material.color = new Color( 0.54f, 0.08f, 0.08f, 0.5f );
				obj.tag = "RangeMark";
				
				s_skillRangeMarker = rangeTransform;
			} break;
			case SKILL_TYPE.TARGET_CURSE :
			case SKILL_TYPE.LOCKED_TARGET_CURSE : {
				// Targets come from the opposing side, chosen by the target type in skillparam1;
				// GetMemberList also reports through lockFlag whether the targeting is locked.
				int wk = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? (int)eCharaType.ENEMY : (int)eCharaType.PLAYER;
				eCharaType charaType = (eCharaType)wk;
				TARGET_TYPE targetType = (TARGET_TYPE)((int)skill_util.skillparam1);
				bool lockFlag;
				List<CharaBehavior> listTarget = BattleManager.Get().GetMemberList ( charaType, targetType, _myBehavior, null, out lockFlag );
				
				// When locked, every returned target is marked. Otherwise marking stops after
				// skillparam4 markers, and even a count of zero or less still marks the first
				// target before the check stops the loop.
				int count = ( lockFlag == true ) ? -1 : (int)skill_util.skillparam4;
				Color col = new Color ( 0.54f, 0.08f, 0.08f, 0.5f );
				Vector3 vec_scale = new Vector3( 1.5f, 0f, 1.5f );
				int workCount = 0;
				foreach( CharaBehavior target in listTarget ) {
					GameObject work = (GameObject)Instantiate( ResourceCircle );
					Transform work_tr = work.transform;
					work_tr.parent = target._transform;
					work_tr.localPosition = Vector3.zero;
					work_tr.localScale = vec_scale;
					work.renderer.material.color = col;
					work.tag = "RangeMark";
					
					s_skillRangeMarkerList.Add ( work_tr );
					
					if( !lockFlag ) {
						++ workCount;
						// 指定数表示したら終了
						if( workCount >= count ) { break; }
					}
				}
			} break;
		}
	}

	/**
	 * 位置調整系の場合は毎Updateにて走らせる
	 */
	public void DispSkillRange_Update ( GameObject ResourceSquare, GameObject ResourceCircle ) {
		// Returns when DispSkillRange left no markers, for example for ATTACK_BREATH or when no
		// targets were found.
		if(    ( s_skillRangeMarker == null )
		    && ( s_skillRangeMarkerList.Count <= 0 )) {
			return;
		}

		if( s_lastSkillUtil == null ) { return; }

		// Update時関連の処理
		bhSkillUtil skill_util = s_lastSkillUtil;

		switch( skill_util.SkillType ) {
			// Position-based cases repeat the placement math from internal_disp_skill_range, so
			// the two must change together or the marker will jump on the first update.
			case SKILL_TYPE.CREATE_TRAP :
			case SKILL_TYPE.CREATE_WALL : {
				if(    ( s_skillRangeMarker != null ) ) {
					int x = _myBehavior.GroundX() - 1;
					int z = _myBehavior.GroundZ();
					Vector3 pos = GroundManager.GetPos( x, z );
					s_skillRangeMarker.position = pos;
				}
			} break;
			case SKILL_TYPE.ATTACK_HIGHJUMP : {
				if( s_skillRangeMarker != null ) {
					int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
					
					float value = skill_util.skillparam2 * coef;
					Transform tr = _myBehavior._transform;
					Vector3 pos = tr.position;
					pos.x += value;
					float min = GroundManager.GetPosXMin();
					float max = GroundManager.GetPosXMax();
					if( pos.x < min ) {
						pos.x = min;
					} else if( pos.x > max ) {
						pos.x = max;
					}
					
					s_skillRangeMarker.position = pos;
				}
			} break;
			case SKILL_TYPE.FALL_AREA : {
				if( s_skillRangeMarker != null ) {
					int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
					
					float value = skill_util.skillparam3 * coef;
					Transform tr = _myBehavior._transform;
					Vector3 pos = tr.position;
					pos.x += value;
					float min = GroundManager.GetPosXMin();
					float max = GroundManager.GetPosXMax();
					if( pos.x < min ) {
						pos.x = min;
					} else if( pos.x > max ) {
						pos.x = max;
					}
					
					s_skillRangeMarker.position = pos;
				}
			} break;
			case SKILL_TYPE.SHOOT_FRONT : {
				if( s_skillRangeMarker != null ) {
					int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
					
					float value = skill_util.skillparam2 * coef;
					Transform tr = _myBehavior._transform;
					Vector3 pos = tr.position;
					pos.x += value;
					float minZ = GroundManager.GetPosZMin();
					float maxZ = GroundManager.GetPosZMax();
					pos.z = ( minZ + maxZ ) * 0.5f;
					float min = GroundManager.GetPosXMin();
					float max = GroundManager.GetPosXMax();
					if( pos.x < min ) {
						pos.x = min;
					} else if( pos.x > max ) {
						pos.x = max;
					}
					
					s_skillRangeMarker.position = pos;
				}
			} break;
			case SKILL_TYPE.ARMOR_BREAK : {
				bool enabled = ( s_skillRangeMarker != null );
				
				if( enabled ) {
					// Treats the attack as multi-hit if either the skill flags or the weapon-type
					// flags carry MULTIHIT.
					long attack_flag = _myBehavior._param.skillflag | _myBehavior._param.weaponTypeAttackFlag;
					List<CharaBehavior> target_list = new List<CharaBehavior>();
					// With no nearby enemies, target_list stays empty and the block below is
					// skipped, so the markers from the previous call stay as they were.
					if( _myBehavior._nearEnemyList.Count > 0 ) {
						if( Constants.GetAttackFlag( attack_flag, ATTACK_FLAG.MULTIHIT ) ) {
							// マルチヒットの場合は攻撃範囲内すべてを取得
							_myBehavior._nearEnemyList.ForEach( (chUtils.Pair<CharaBehavior, float> elm) => {
								CharaBehavior tgt = elm.Chara;
								if( tgt == null ) { return; }
								
								target_list.Add ( tgt );
							});
						} else {
							// 単一の場合は最も近くの敵
							CharaBehavior tgt = bhSkillUtil.GetTargetEnemy( _myBehavior );
							target_list.Add ( tgt );
						}
					}
					
					if( target_list.Count > 0 ) {
						List<Transform> use_list = new List<Transform> ();
						// Width and depth come from the character's own parameters, not from the
						// stored skill util used by the other cases.
						float width = _myBehavior._param.skillparam3;
						float height = _myBehavior._param.skillparam4;
						target_list.ForEach( (CharaBehavior cb) => {
							Transform tr = null;
							// Searches the whole list, so if several markers hang under the same
							// target, the last one is reused.
							foreach( Transform ele in s_skillRangeMarkerList ) {
								if( ele == null ) { continue; }
								if( ele.gameObject == null ) { continue; }
								if( ele.parent == cb._transform ) {
									tr = ele;
								}
							}
							
							if( tr == null ) {
								GameObject obj = (GameObject)GameObject.Instantiate ( ResourceSquare );
								obj.renderer.material.color =  new Color ( 0.54f, 0.08f, 0.08f, 0.5f );
								obj.tag = "RangeMark";

								tr = obj.transform;
								tr.parent = cb._transform;
							} else {
								// 消去せず再利用する場合は一旦削除
								s_skillRangeMarkerList.Remove( tr );
							}
							
							float bodyXscale = cb._param.bodyRadius * cb._param.statusBodyRadius;
							float param_width = width;
							float param_height = height;
							// Each bar is pulled toward -x by the target's effective body radius
							// (bodyRadius times statusBodyRadius).
							tr.localPosition = new Vector3( -bodyXscale, 0f, 0f );
							tr.localScale = new Vector3( param_width, 0f, param_height );
							use_list.Add ( tr );
						});
						
						// ここまでで更新されないものが左記に残る
						if( s_skillRangeMarkerList.Count > 0 ) {
							s_skillRangeMarkerList.ForEach( (Transform tr) => {
								if( tr == null ) { return; }
								if( tr.gameObject == null ) { return; }
								Destroy ( tr.gameObject );
							});
							s_skillRangeMarkerList.Clear ();
						}
						
						// 更新された情報に入れ替え
						s_skillRangeMarkerList = use_list;
					}
				}
			} break;
			case SKILL_TYPE.BOMB_THROW : {
				if( s_skillRangeMarker != null ) {
					int coef = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? -1 : 1;
					
					float value = skill_util.skillparam2 * coef;
					Transform tr = _myBehavior._transform;
					Vector3 pos = tr.position;
					pos.x += value;
					float min = GroundManager.GetPosXMin();
					float max = GroundManager.GetPosXMax();
					if( pos.x < min ) {
						pos.x = min;
					} else if( pos.x > max ) {
						pos.x = max;
					}
					
					s_skillRangeMarker.position = pos;
				}
			} break;
			case SKILL_TYPE.TARGET_CURSE :
			case SKILL_TYPE.LOCKED_TARGET_CURSE : {
				int wk = ((int)_myBehavior._type == (int)eCharaType.PLAYER) ? (int)eCharaType.ENEMY : (int)eCharaType.PLAYER;
				eCharaType charaType = (eCharaType)wk;
				TARGET_TYPE targetType = (TARGET_TYPE)((int)skill_util.skillparam1);
				bool lockFlag;
				// Same target query as internal_disp_skill_range, so the set of marked targets
				// tracks the current battle state on each call.
				List<CharaBehavior> listTarget = BattleManager.Get().GetMemberList ( charaType, targetType, _myBehavior, null, out lockFlag );
				
				int count = ( lockFlag == true ) ? -1 : (int)skill_util.skillparam4;
				Color col = new Color ( 0.54f, 0.08f, 0.08f, 0.5f );
				Vector3 vec_scale = new Vector3( 1.5f, 0, 1.5f );
				int workCount = 0;
				List<Transform> alteredPool = new List<Transform> ();
				foreach( CharaBehavior target in listTarget ) {
					bool existObject = false;
					Transform work = null;
					foreach( Transform ele in s_skillRangeMarkerList ) {
						if( ele == null ) { continue; }
						if( ele.gameObject == null ) { continue; }
						// Reuses the first marker found under this target and removes it from the
						// old list, so only markers for targets that dropped out remain there.
						if( ele.parent == target._transform ) {
							existObject = true;
							work = ele;
							break;
						}
					}
					
					if( existObject ) {
						s_skillRangeMarkerList.Remove( work );
						alteredPool.Add( work );
					} else {
						GameObject obj = (GameObject)GameObject.Instantiate( ResourceCircle );
						work = obj.transform;
						work.parent = target._transform;
						work.localPosition = Vector3.zero;
						work.localScale = vec_scale;
						obj.renderer.material.color = col;
						obj.tag = "RangeMark";
						alteredPool.Add ( work );
					}
					
					if( !lockFlag ) {
						++ workCount;
						// 指定数表示したら終了
						if( workCount >= count ) { break; }
					}
				}
				
				// ここまでで更新されないものが左記に残る
				foreach( Transform ele in s_skillRangeMarkerList ) {
					if( ele == null ) { continue; }
					if( ele.gameObject == null ) { continue; }
					Destroy( ele.gameObject );
				}
				
				// 更新された情報に入れ替え
				s_skillRangeMarkerList = alteredPool;
			} break;
		}
	}

	/// <summary>
	/// Static, so it removes the range markers of every character. The frame markers created in
	/// Awake are untagged and are not affected.
	/// </summary>
	public static void ClearRangeMark() {
		// ここでは配列に登録されているものをDestroy
		foreach (Transform elm in s_skillRangeMarkerList ) {
			if( elm == null ) { continue; }
			if( elm.gameObject == null ) { continue; }
			Destroy ( elm.gameObject );
		}

		// ここでは消去対象を持つGameObjectを検索して、すべてDestroy
		GameObject[] task_list = GameObject.FindGameObjectsWithTag ( "RangeMark" );
		foreach( GameObject elm in task_list ) {
			Destroy ( elm );
		}
		
		// 後処理
		s_skillRangeMarker = null;
		s_skillRangeMarkerList.Clear ();
		// With the shared skill cleared, DispSkillRange_Update does nothing until DispSkillRange
		// runs again.
		s_lastSkillUtil = null;
	}

}
