/*
 * Shows a floating damage number. Awake caches the prefab's local position and hides the object.
 * SetDamageTxt fills in the text, color, scale, motion type, optional status icon and side badge.
 * Show places the number, starts the countdown from _dispTime and activates it. Update then
 * animates it by motion type, fades the label, and destroys it at zero; nothing moves while
 * BattleManager is paused.
 */
using UnityEngine;

// ダメージに表示するための数字

public class TxtDamage : MonoBehaviour {

	public enum eMoveType
	{
		Normal ,
		Weak ,
		Protect ,
		Jump ,
		NoMove ,
	}

	[System.Serializable]
	public enum eIconType
	{
		None = 0 ,
		Fire ,
		Ice ,
	}

	public UILabel _damageTxt;
	public UISprite _iconSprite;
	public float _dispTime;
	public Transform _attributeNode;
	public Transform _weakNode;
	public UILabel _weakTxt;
	public UISprite _weakCase;

	public UIWidget[] _wigetList = new UIWidget[4];

	private Transform _myTrans;
	private Vector3 _textStartPos;
	private Vector3 _textPos;	// テキスト描画座標
	private float _textY;	// テキスト座標加算量
	private float _counter;	// 消去カウンタ
	private float _scale;
	private eMoveType _moveType;


	void Awake()
	{
		_myTrans = transform;
		_textPos = _myTrans.localPosition;
		_textStartPos = _textPos;
		_textY = 0f;
		_counter = 0f;
		_scale = 1f;
		_moveType = eMoveType.Normal;
		gameObject.SetActive( false );
	}

	void Update()
	{
		if( BattleManager.Get().IsPause() )	return;

	 	float dt = Time.deltaTime;

	 	// Frames with no elapsed time are skipped, so the countdown and the jitter both freeze.
	 	if( _counter > 0f && dt > float.Epsilon )
	 	{
			switch( _moveType )
			{
			case eMoveType.Normal:
				// The number rises at 75 × scale units/s; at scale 1, after 0.2 s it has risen 15
				// units.
				_textY += dt * 5f * _scale * 15f;
				// Y軸移動.
				_textPos.y = _textStartPos.y + _textY;
				_myTrans.localPosition = _textPos;
				break;
			case eMoveType.Weak:
				{
					// The number grows by 10 per second up to 2× and jitters ±5 around the fixed
					// _textPos.
					float scl = Mathf.Min( _myTrans.localScale.x + 10f * dt, 2f );
					_myTrans.localScale = new Vector3( scl, scl, scl );
					float rand = 5f;
					_myTrans.localPosition = new Vector3(
						_textPos.x + Random.Range( -rand, rand ),
						_textPos.y + Random.Range( -rand, rand ),
						_textPos.z
					);
				}
				break;
			case eMoveType.Protect:
				{
					// The number shrinks toward a floor of 0.75 × scale with a smaller ±2 jitter.
					float scl = Mathf.Max( _myTrans.localScale.x - 10f * dt, 0.75f * _scale );
					_myTrans.localScale = new Vector3( scl, scl, scl );
					float rand = 2f;
					_myTrans.localPosition = new Vector3(
						_textPos.x + Random.Range( -rand, rand ),
						_textPos.y + Random.Range( -rand, rand ),
						_textPos.z
					);
				}
				break;
			case eMoveType.Jump:
				{
					// 上へ飛んでいくアイコン.
					float rate = ( _dispTime - _counter ) / ( _dispTime - _dispTime * 0.3f );
					if( rate < 0f )			rate = 0f;	// Mathf.Clampは使用しない.
					else if( rate > 1f )	rate = 1f;
					float offsetY = _scale * 20f * Mathf.Sin( Mathf.Deg2Rad * rate * 180f );
					Vector3 pos = _textPos;
					pos.y += offsetY;
					_myTrans.localPosition = pos;
					// 少したってから小さくなるアイコン. 少し溜めるところがある.
					float rateY = ( _dispTime - _counter ) / ( _dispTime - _dispTime * 0.8f );
					if( rateY < 0f )		rateY = 0f;	// Mathf.Clampは使用しない.
					else if( rateY > 1f )	rateY = 1f;
					float scaleY = _scale * Mathf.Sin( Mathf.Deg2Rad * rateY * 90f );
					Vector3 scale = _myTrans.localScale;
					scale.y = scaleY;
					_myTrans.localScale = scale;
				}
				break;
			case eMoveType.NoMove:
				_myTrans.localPosition = _textPos;
				break;
			}
			// フェードアウト.
			Color col = _damageTxt.color;
			// Alpha starts above 1 and ends near 0.2 / _dispTime. With _dispTime 1 it goes from
			// 1.2 down to 0.2.
			col.a = ( _counter + 0.2f ) / _dispTime;
			_damageTxt.color = col;
			// カウンタ書き換え.
			_counter -= dt;
			if( _counter <= 0f )
			{
				Destroy( gameObject );
			}
	 	}
	}

	// ダメージテキストを設定.
	public void SetDamageTxt( string val , Color col , float scale , eMoveType type , eIconType icon , string icon_char )
	{
		_damageTxt.text	= val;
		_damageTxt.color = col;
		_scale = scale;
		_moveType = type;

		// The offset counts the shown status icon (0 or 1) and selects the badge x-position from
		// _iconXOffset.
		int offset = 0;
		switch( icon )
		{
			case eIconType.None:
				// 処理不要.
				break;
			case eIconType.Fire:
				_iconSprite.spriteName = "btl_gui_StatusMark01";
				_iconSprite.gameObject.SetActive( true );
				offset++;
				break;
			case eIconType.Ice:
				_iconSprite.spriteName = "btl_gui_StatusMark02";
				_iconSprite.gameObject.SetActive( true );
				offset++;
				break;
		}

		if( icon_char != null )
		{
			_weakNode.gameObject.SetActive( true );
			_weakTxt.text = icon_char;
			float x = _iconXOffset[ offset ];
			Vector3 pos = _weakNode.localPosition;
			pos.x = x;
			_weakNode.localPosition = pos;
			// Weak uses its own badge frame; every other motion type shares the other one.
			_weakCase.spriteName = ( type == eMoveType.Weak ) ? "btl_gui_status_upBase_02" : "btl_gui_status_upBase_01";
		}
	}

	// ダメージ表示実行.
	public void Show( Vector3 pos )
	{
		_textPos = pos;
		// Show lowers the given point by 30 and fixes z at -2 before using it as the base for
		// every motion.
		_textPos.y -= 30f;
		_textPos.z = -2f;
		_textStartPos = _textPos;
		_myTrans.localPosition = _textPos;
		_myTrans.localScale = new Vector3( _scale , _scale , _scale );
		_textY = 0f;
		_counter = _dispTime;
		gameObject.SetActive( true );
		if( _moveType == eMoveType.Protect )
		{
			_textY = 2f;
		}
	}

	private static readonly float[] _iconXOffset = new float[]{ -72f, -119f };
}
