/*
 * Implements a timed earth wall. Initialize plays a start effect and, when bWall is true,
 * registers the transform with BattleManager as a wall. After 0.4 s a rock prefab is attached as a
 * child, and when the lifetime runs out the wall unregisters itself and destroys its object.
 */
using UnityEngine;

public class ObjectWall : MonoBehaviour {

	private Transform 	_myTransform				= null;
	private float		_lifeTime						= 0.0f;
	private float		_genObjTime						= 0.0f;
	private bool		_bWall = false;

	public void Initialize(float time, bool bWall)
	{
		this._myTransform = transform;
		this._lifeTime = time;
		this._genObjTime = 0.4f;

		//special
		Vector3 specialPos = _myTransform.position + GroundManager.GetOffsetFieldObject();
		BattleEffectManager.Get().SetParticleSystem(false, "Prefab/BtEffect_SP_EarthWall",specialPos, Vector3.one );

		_bWall = bWall;
		if( _bWall )
		{
			// This registration is paired with deleteWallTransform at expiry; both are gated on
			// the same _bWall flag.
			BattleManager.Get().addWallTransform( this.transform );
		}
	}

	void FixedUpdate()
	{
		float dt = BattleManager.GetDeltaTime();

		// The spawn runs once, only on the frame the delay crosses zero.
		if( _genObjTime > 0 )
		{
				_genObjTime -= dt ;
				if( _genObjTime <= 0 )
				{
					GameObject objectloader = Resources.Load("Effect/Prefab/BtEffect_SP_EarthWall_rock") as GameObject;
					Transform objTrans = (Instantiate(objectloader) as GameObject).transform;
					objTrans.parent = _myTransform;
					objTrans.localPosition = GroundManager.GetOffsetFieldObject();
				}
		}


		_lifeTime -= dt;
		if( _lifeTime <= 0 )
		{

			if(_bWall)
			{
				BattleManager.Get().deleteWallTransform( _myTransform );	
			}
		
			Destroy( this.gameObject );
			_myTransform = null;
		}
	}



}
