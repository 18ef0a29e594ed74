/*
 * Animates an icon for a collected treasure. SetIcon places the icon, picks its sprite, plays its
 * intro animation and fires a detached particle burst. MoveTo starts a curved flight toward a
 * target. Update holds the flight until the wait time elapses and the intro animation stops, then
 * steps UpdateMoveAnimation each frame until arrival; IsMove reports whether a flight is still
 * pending.
 */
using UnityEngine;

public class TreasureIcon : MonoBehaviour {

	public UISprite _iconSprite;
	public Animation _animation;

	private Transform _myTrans;
	private Vector3 _startPos;
	private Vector3 _currentPos;
	private Vector3 _targetPos;
	private Vector3 _moveSpeed;
	private float _moveTime;
	private float _moveTimeMax;
	private Vector3 _moveRandom;
	private bool _moveIcon;
	private float _moveWaitTime;



	void Update()
	{
		if( _moveIcon )
		{
			if( _moveWaitTime > 0f )
			{
				_moveWaitTime -= Time.deltaTime;
			}
			else
			{
			  	if( !_animation.isPlaying )
				{
					UpdateMoveAnimation();
				}
			}
		}
	}

	public void SetIcon( Vector3 position, TreasureType type, bool isRaid )
	{
		_myTrans = transform;
		_myTrans.position = position;
		// The position is set in world space but tracked in local space, which is the space MoveTo
		// targets use.
		_currentPos = _myTrans.localPosition;

		switch( type )
		{
			case TreasureType.Gold:
				_iconSprite.spriteName = "btl_gui_tresure_info_03";
				break;
			case TreasureType.Silver:
				_iconSprite.spriteName = "btl_gui_tresure_info_02";
				break;
			default:
				_iconSprite.spriteName = "btl_gui_tresure_info_01";
				break;
		}

		// The raid sprite overrides whatever the treasure type chose.
		if( isRaid )	_iconSprite.spriteName = "btl_gui_tresure_info_04";

		_moveWaitTime = 0f;

		_animation.Play();

		GameObject particleObj = (GameObject)NGUITools.AddChild( gameObject, Resources.Load( "2D/Prefab/Battle/GUI_Effect_01" ) as GameObject );
		Transform particleTrans = particleObj.transform;
		particleTrans.localPosition = new Vector3( 0f, 0f, -500f );
		// The particle is detached so it stays in place while the icon flies, and it is destroyed
		// after its duration plus its start lifetime.
		particleTrans.parent = null;
		ParticleSystem particle = particleObj.GetComponent<ParticleSystem>();
		Destroy( particleObj, particle.duration + particle.startLifetime );

	}


	public void SetWaitTime( float waittime )
	{
		_moveWaitTime = waittime;
	}

	public void MoveTo( Vector3 targetPos2d )
	{
		Vector3 diff = _currentPos - targetPos2d;
		float dist = diff.magnitude;

		// Targets closer than one unit snap at once, with no flight and no sound.
		if( dist < 1f )
		{
			_myTrans.localPosition = targetPos2d;
			return;
		}

		_targetPos = targetPos2d;
		_startPos = _currentPos;
		// The cross product with -Z gives a vector perpendicular to the path in the XY plane, at
		// 10% of its length. For start (0,0) and target (100,0) it is (0,10), which bows the
		// flight sideways.
		_moveRandom = Vector3.Cross( _targetPos - _startPos, new Vector3( 0f, 0f, -1f ) ) * 0.1f;
		_moveTime = _moveTimeMax = 0.75f;

		// Screen size cancels out, so speed = 2 × distance and the straight path takes 0.5 s; a dx
		// of 100 gives 200 units/s.
		_moveSpeed.x = Screen.width * ( ( _targetPos.x - _currentPos.x ) / ( Screen.width * 0.5f ) );
		_moveSpeed.y = Screen.height * ( ( _targetPos.y - _currentPos.y ) / ( Screen.height * 0.5f ) );

		_moveIcon = true;

		SoundManager.GetSePlayer().PlaySE( "SE_BATTLE_ITEM" );
	}

	private void UpdatePosition()
	{
	 	float moveX = _moveSpeed.x * Time.deltaTime;
	 	float moveY = _moveSpeed.y * Time.deltaTime;

		_currentPos.x += moveX;
		_currentPos.y += moveY;

		Vector3 diff = _targetPos - _currentPos;
		float distance = diff.magnitude;
		Vector2 advance = new Vector2( moveX, moveY );
		float perFrame = advance.magnitude;

		// 移動し過ぎの吸収
		if( distance < perFrame )
		{
			_currentPos = _targetPos;
			_moveIcon = false;
			_iconSprite.depth -= 50000;
		}

		// 座標を設定.
		Vector3 pos = _currentPos;
		pos.z = -2f;
		_myTrans.localPosition = pos;
	}

	private void UpdateMoveAnimation()
	{
		_moveTime -= Time.deltaTime;

		// Squaring eases the start of the flight: at half time r is 0.25.
		float r = 1f - ( _moveTime / _moveTimeMax );
		r = r * r;
		// The sine is 0 at both ends and peaks at r = 0.5, so the side bow and the up-to-3× scale
		// swell mid-flight. The cosine blends from start (1) to target (0). At r = 0.25 the scale
		// is about 2.41.
		float diffToRandom = Mathf.Sin( Mathf.PI * r );
		float diffToTarget = Mathf.Cos( Mathf.PI * 0.5f * r );

		Vector3 scale = Vector3.one * ( 1f + 2f * diffToRandom );
		_currentPos = diffToTarget * _startPos + ( 1f - diffToTarget ) * _targetPos + diffToRandom * _moveRandom;

		// Arrival snaps the icon, restores its scale, shakes the camera, and drops the sprite
		// depth by 50000.
		if( r >= 1f )
		{
			_currentPos = _targetPos;
			scale = Vector3.one;
			_moveIcon = false;
			CameraManager.Get().SetShake( 0.2f, 0.5f );
			_iconSprite.depth -= 50000;
		}

		_myTrans.localPosition = _currentPos;
		_myTrans.localScale = scale;
	}

	public bool IsMove()
	{
		return _moveIcon;
	}
}
