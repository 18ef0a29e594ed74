using UnityEngine;
using System;

/// <summary>
/// ターゲットへ向かって移動するエフェクト.
/// </summary>
public class HomingEffect : MonoBehaviour
{
	private Transform			_myTransform;			// MonoBehaviourのtransform

	//-------------------------------------------------------
	/// <summary>
	/// hit_callback_funcの定義
	/// </summary>
	public delegate void hit_callback_func( object obj );

	//-------------------------------------------------------
	/// <summary>
	/// hit_callback_func
	/// </summary>
	private hit_callback_func	_func;

	/// <summary>
	/// hit_callback_funcに渡すオブジェクト
	/// </summary>
	private object				_object;

	/// <summary>
	/// ターゲットの参照
	/// </summary>
	private CharaBehavior		_target;

	/// <summary>
	/// 移動開始位置
	/// </summary>
	private Vector3				_StartPos;

	/// <summary>
	/// 経過時間
	/// </summary>
	private float				_passTime;

	/// <summary>
	/// 到達時間の逆数
	/// </summary>
	private float				_invMaxTime;

	/// <summary>
	/// 最後に取得したターゲット位置
	/// </summary>
	private Vector3				_lastTargetPos;

	/// <summary>
	/// awake ()
	/// </summary>
	public void Awake()
	{
		_myTransform	= transform;
	}

	//-------------------------------------------------------
	/// <summary>
	/// エフェクト初期化
	/// Initializes the specified func, obj, target and len.
	/// </summary>
	/// <param name="func">Func.</param>
	/// <param name="obj">Object.</param>
	/// <param name="target">Target.</param>
	/// <param name="len">Length.</param>
	internal void Initialize( hit_callback_func func, object obj, CharaBehavior target, float len )
	{
		this._func		= func;
		this._object	= obj;
		this._target	= target;
		// Start is taken from the current transform, so the object must be placed before
		// Initialize.
		this._StartPos	= _myTransform.position;
		this._passTime	= 0.0f;

		// ターゲットまでの距離.
		Vector3 tPos	= target._transform.position;
		this._lastTargetPos	= tPos;
		float tLen		= (tPos-_StartPos).magnitude;
		// Zero distance is replaced by 0.1 to avoid a zero travel time.
		if( Mathf.Abs(tLen) <= Single.Epsilon )		// 0なら、とりあえず、0.1で設定
		{
			tLen	= 0.1f;
		}
		// len is a speed in units per second: travel time is distance/len, e.g. 6 units at 3 gives
		// 2 s, so _invMaxTime is 0.5.
		this._invMaxTime = 1.0f / ( tLen / len );
	}

	//-------------------------------------------------------
	/// <summary>
	/// エフェクト初期化（時間)
	/// Initializes the time.
	/// </summary>
	/// <param name="func">Func.</param>
	/// <param name="obj">Object.</param>
	/// <param name="target">Target.</param>
	/// <param name="time">Time.</param>
	internal void InitializeTime( hit_callback_func func, object obj, CharaBehavior target, float time )
	{
		_func			= func;
		_object			= obj;
		_target			= target;
		this._StartPos	= _myTransform.position;
		this._passTime	= 0.0f;
		this._lastTargetPos	= target._transform.position;

		// time must be non-zero; zero gives infinity and the callback fires on the first update.
		_invMaxTime		= 1.0f / time;
	}

	//-------------------------------------------------------
	/// <summary>
	/// エフェクト更新
	/// </summary>
	public void Update()
	{
        // Time.deltaTime is used here, not battle time, so this effect keeps moving during battle
        // slowdowns.
        float deltaTime = Time.deltaTime;
		_passTime		+= deltaTime;

		// 経過時間の割合
		float timeRate = _passTime * _invMaxTime;

		// ターゲットまでのベクトル
		Vector3 tPos	= _lastTargetPos;
		if( _target != null && _target._transform != null )
		{
			tPos			= _target._transform.position;
			_lastTargetPos	= tPos;
		}

		// 到達時間の1.2倍を超えたとき
		if( timeRate >= 1.2f )
		{
			// 本当に狙った時は、ここに入らない
			if( _func != null )
			{
				_func( _object );
				_func	= null;
				_object = null;
			}
			// 時間が経ってしまったので、断念して消滅
			Destroy( gameObject );
		}
		else
		{
			if( timeRate >= 1.0f )
			{
				timeRate = 1.0f;
				// 条件を満たしたので、
				if( _func != null )
				{
					_func( _object );
					_func	= null;
					_object = null;
				}
				// (ここで終わらず、最後まで、ターゲットに向かう.)
			}

			// 割合で求めて行く.
			Vector3 setPos = _StartPos + ( tPos - _StartPos ) * timeRate;

			// 更新.
			_myTransform.position = setPos;
		}
	}
}
