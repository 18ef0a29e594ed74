/*
 * Implements a timed fire zone on one ground grid cell. Awake records the cell from the spawn
 * position. Initialize sets the owner, damage and lifetime, plays a start particle, and arms a 0.4
 * s delay. FixedUpdate runs on BattleManager's delta time: once the delay expires it spawns a
 * looping fire prefab as a child, then once per second damages every character on the recorded
 * cell, and it destroys the object when the lifetime ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectTrap : MonoBehaviour {

	private Transform 	_myTransform				= null;
	private	int			_damage						= 0;
	private float		_lifeTime					= 0.0f;
	private float		_genObjTime					= 0.0f;
	private float		_counter					= 0;
	private int			_gridx;
	private int			_gridz;					// スキルを撃った演出のグリッド位置
	private CharaBehavior _parentChara = null;

	void Awake()
	{
		_lifeTime = 1.0f;
		// The counter starts at one second, so the first damage tick comes a full second after
		// spawn, not at once.
		_counter = 1f; //一秒単位でカウンタ処理する
		Vector3	pos = transform.position;
		// The cell is captured only here, so moving the object later does not change which cell
		// gets hit.
		_gridx	= GroundManager.GetGroundX( pos.x );
		_gridz	= GroundManager.GetGroundZ( pos.z );
	}

	public void Initialize(CharaBehavior parent, int dmg, float time)
	{
		_parentChara = parent;
		_myTransform = transform;
		_damage = dmg;
		_lifeTime = time;
		_genObjTime = 0.4f;

		//special
		Vector3 specialPos = _myTransform.position + GroundManager.GetOffsetFieldObject();
		BattleEffectManager.Get().SetParticleSystem(true, "Prefab/BtEffect_SP_FireWall", specialPos, Vector3.one );
	}



	void FixedUpdate()
	{
		float dt = BattleManager.GetDeltaTime();
		// Only Initialize makes this positive, so the fire prefab spawns exactly once, on the
		// frame it crosses zero.
		if( _genObjTime > 0 )
		{
			_genObjTime -= dt ;
			if( _genObjTime <= 0 )
			{
				//spwan fireSprite
				GameObject objectloader = Resources.Load("Effect/Prefab/BtEffect_SP_FireWall_fire") as GameObject;
				Transform objTrans = (Instantiate(objectloader) as GameObject).transform;
				objTrans.parent = _myTransform;
				objTrans.localPosition = GroundManager.GetOffsetFieldObject();

				int childCount = objTrans.GetChildCount();
				for( int idx = 0 ; idx < childCount ; ++idx )
				{
					Transform childTrans = objTrans.GetChild(idx);

					ParticleSystem ps = childTrans.GetComponent<ParticleSystem>();
					if( ps != null )
					{
						ps.loop = true;
						// Only the first child that has a ParticleSystem is set to loop; the
						// others keep their prefab setting.
						break;
					}

				}
			}

		}

		_counter -= dt;
		if( _counter <= 0 )//1sec
		{
			// Adding one second rather than resetting keeps the overshoot on the one-second grid:
			// -0.02 becomes 0.98.
			_counter+=1F;

			List<CharaBehavior> allList = BattleManager.Get().GetMemberList(eCharaType.ALL, true, false, true, false);
			//対象の座標がかぶってたら・・・
			allList.ForEach( delegate( CharaBehavior chr ) {

					if (this._gridx == chr.GroundX() && this._gridz == chr.GroundZ())
					{
						CharaBehavior.AttackOther(eDamageType.Skill, chr, _damage, 0f,
							Constants.AddAttackFlag(0L, ATTACK_FLAG.FIRE));

					}
					return;
			} );

		}


		// If Initialize was never called, the one-second default from Awake applies.
		_lifeTime -= dt;
		if( _lifeTime <= 0 )
		{
			Destroy( this.gameObject );
		}
	}
}
