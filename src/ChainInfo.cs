/*
 * Shows a chain count as a number sprite and a logo sprite at a given position, then drifts it
 * upward and fades it out over _dispTime seconds before destroying its GameObject. Until SetInfo
 * is called, _counter stays 0 and Update does nothing. While the battle is paused, movement and
 * fading stop.
 */
using UnityEngine;
using chUtils;

/// <summary>
/// 連鎖数を一定時間表示する
/// </summary>
public class ChainInfo : MonoBehaviour
{
	// 数字テクスチャ
	private readonly string[] _numTex = { "", "",
										  "btl_gui_num1_2","btl_gui_num1_3","btl_gui_num1_4","btl_gui_num1_5",
										  "btl_gui_num1_6","btl_gui_num1_7","btl_gui_num1_8"};
	// 数字用
	public UISprite _numSprite;
	// CHAIN用
	public UISprite _logoSprite;
	// 表示時間
	public float _dispTime;
	// トランスフォーム
	private Transform _myTrans;
	// 高さ用
	private float _posY;
	// 時間カウンタ
	private float _counter;

	private void Awake()
	{
		_posY = 0;
		_counter = 0;
	}
	
	// Update is called once per frame
	private void Update()
	{
		if( BattleManager.Get().IsPause() ) return;

		if( _counter > 0 )
		{
			// 上に登ってフェードアウト
			_posY += Time.deltaTime * 5.0f;
			// _posY grows every frame and is added to the position every frame, so the rise speeds
			// up over time.
			_myTrans.localPosition += new Vector3(0,_posY,0);
			Color col = _logoSprite.color;
			// Alpha follows the remaining time: with _dispTime 1, it starts at 1.2 and falls to
			// about 0.2 on the last frame.
			col.a = (_counter+0.2f)/_dispTime;
			_logoSprite.color = col;
			_numSprite.color  = col;
			_counter -= Time.deltaTime;
			if( _counter <= 0 )
			{
				GameObject.Destroy(gameObject);
			}
		}		
	}

	/// <summary>
	/// 設定する.
	/// </summary>
	public void SetInfo( Vector3 pos, int chainNum )
	{
		// 連鎖数2～8までのみ
		if( chainNum < 2 || chainNum > 8 )
		{
			DebugUtils.Assert (false, "ChainInfo.SetInfo => chainNum = " + chainNum);
			return;
		}

		_myTrans = transform;
		_myTrans.localPosition = pos;

		// 数字
		_numSprite.spriteName = _numTex[chainNum];
		_posY = 0;
		_counter = _dispTime;
	}
}
