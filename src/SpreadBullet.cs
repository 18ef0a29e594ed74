using UnityEngine;

// SHOOT_SPREAD's shot: flies like a Bullet with the first damage; after splitLen units it bursts into num
// pellets fanned evenly over angle degrees across the lanes, each a Bullet with the second damage.
public class SpreadBullet : Bullet
{
	int		_num;
	int		_damage2;
	float	_splitLen;
	float	_angle;
	float	_flown;

	public void Initialize( GameObject effectObj, CharaBehavior parent, eCharaType mytype, Vector2 vel, int damage, int damage2, long attackflag, float pushPower, eDamageType dmgtype, int num, float splitLen, float angle )
	{
		Initialize( effectObj, parent, mytype, vel, damage, attackflag, pushPower, dmgtype, true );
		_damage2 = damage2;
		_num = num;
		_splitLen = splitLen;
		_angle = angle;
		_flown = 0.0f;
	}

	public new void FixedUpdate() {
		if( _num > 0 && _flown >= _splitLen ) {
			Split();
			return;
		}
		_flown += Mathf.Abs( _velocity.x ) * BattleManager.GetDeltaTime();
		base.FixedUpdate();
	}

	void Split() {
		int n = _num;
		_num = 0;
		CharaBehavior parent = _parentChara != null ? _parentChara.Target : null;
		if( parent != null && parent.IsAlive() ) {
			for( int i = 0; i < n; ++i ) {
				GameObject obj = new GameObject( "bullet" );
				obj.transform.parent = _myTransform.parent;
				GameObject eff = (GameObject)Instantiate( _myEffect );
				eff.transform.rotation = Quaternion.identity;	// Initialize turns it to face the flight again
				Bullet bl = obj.AddComponent<Bullet>();
				bl.Initialize( eff, parent, _myType, _velocity, _damage2, _attackFlag, _pushPower, _dmgType, false );
				bl.setPosition( _myTransform.position );
				// Turning the pellet about y turns its flight: Bullet moves along its own x axis.
				obj.transform.rotation = Quaternion.Euler( 0.0f, n > 1 ? _angle * ( (float)i / ( n - 1 ) - 0.5f ) : 0.0f, 0.0f );
			}
		}
		Destroy( gameObject );
	}
}
