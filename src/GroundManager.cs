/*
 * Holds the battle ground grid, made of static sizes and cell-to-world conversions used by other
 * battle code, plus one scene instance. The instance sets the sizes by field type, applies the
 * background texture and animates the background and character tints. RequestAssetBundle must run
 * before Initialize, which reads the texture by the name RequestAssetBundle stored, and Start must
 * run before both because it caches the material. Update drives a colour state machine: Normal
 * eases the colours toward their targets and switches to a pulsing warning with an alert sound
 * while an enemy stands in the last column. SetColorMode and ResetBGColor let skills override
 * this. The static sizes keep their values between battles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GroundManager : MonoBehaviour
{
    /// <summary>
    /// Cell x covers world x from x*1.5 up to (x+1)*1.5.
    /// </summary>
    public const float boxWidth = 1.5f;		// 地面一辺の長さ.

    public const float boxDepth = 1.5f;   // 1ラインの奥行き
    /// <summary>
    /// Trims the depth in GetInboundRect and is also the blend factor in CheckTargetColor.
    /// </summary>
    public const float marginDepth = 0.1f;   // 奥行きマージン
    public const float depthOffset = 0.0f;

	public GameObject _bgBack;
	public GameObject _bgCloud;
    public GameObject _bgGrid;
	public GameObject _bgEndLine;

	public Color _bgBaseColor;
	public Color _bgWarnColor;

	public void power( float x, float z, float value )
	{
	}
	
	private string			_bgName;
	private	Material		_bgBackMaterial;

	private Color			_bgColor;
	private Color			_charaColor;

	private Color			_bgColorTarget;
	private Color			_charaColorTarget;

	/// <summary>
	/// SkillDisp eases toward the colours given to SetColorMode; SkillExec applies them at once,
	/// then returns to Normal when its timer runs out.
	/// </summary>
	public enum eBgColorMode
	{
		Normal = 0,		// 通常モード
		EndWarning,		// 警告表示
		SkillDisp,		// スキル実行前
		SkillExec,		// スキル実行中
	}
	
	private eBgColorMode	_bgColorMode;
	/// <summary>
	/// A countdown in SkillExec, and the pulse phase in EndWarning.
	/// </summary>
	private float			_bgColorCount;

	/// <summary>
	/// This character stays white while all other characters are tinted.
	/// </summary>
	private CharaBehavior	_skillChara;

	private BattleManager	_battleManager;


    public void OnDestroy()
    {
        // Ground マネージャーの解放.
        _mgr = null;
    }

	/// <summary>
	/// Only the first instance registers, and OnDestroy clears the registration.
	/// </summary>
	public void Awake()
	{
		// インスタンスの登録
		if( _mgr == null ) _mgr = this;
	}	// Awake ()

	// クラスのインスタンスを取得
	public static GroundManager Get() { return _mgr; }

    public void Start()
    {
		// Unity's renderer.material gives this renderer its own material instance, so the tint
		// changes below affect this background only.
		_bgBackMaterial			= _bgBack.renderer.material;
		_bgColor				= _bgColorTarget = _bgBaseColor;
		_charaColor				= _charaColorTarget = Color.white;
		_bgColorMode			= eBgColorMode.Normal;
		_bgColorCount			= 0;
		_skillChara				= null;
		// ↓パラメータをセット
		_battleManager			= BattleManager.Get();
        // The normal field restores the static 6x3 defaults. The other field types overwrite the
        // static sizes for their own battles.
        switch( _battleManager._kBattleFieldType )
        {
        default:
        case BattleManager.eBattleFieldType.kNormal:
            {
                _groundWidth = 6;
                _groundDepth = 3;
                _playerAreaWidth = 3;
                // On the normal field the front line is 6 - 3 = 3.
                _frontLine = _groundWidth - _playerAreaWidth;
                Transform transform = _bgGrid.transform;
                transform.position = new Vector3( 0, -0.01f, 0 );
                transform.localScale = new Vector3( 1.5f, 1.0f, 1.5f );
            }
            break;
        // The player area width is not set here, so it keeps the value from the last battle: 3
        // gives a front line of 5, and 6 (after kBattle3) gives 2.
        case BattleManager.eBattleFieldType.kBattle2:
            _groundWidth = 8;
            _groundDepth = 4;
            _frontLine = _groundWidth - _playerAreaWidth;
            break;
        case BattleManager.eBattleFieldType.kBattle3:
            _groundWidth = 11;
            _groundDepth = 6;
            _playerAreaWidth = 6;
            _frontLine = _groundWidth - _playerAreaWidth;
            break;
        }

		// Raises the render queue by one, so the background draws after materials still at its
		// original queue value.
		_bgBackMaterial.renderQueue++;

	}

	// リクエストのせっと.
	public void RequestAssetBundle()
	{
		// The background number is padded to three digits, for example 7 becomes
		// bg_battle_back_007.
		_bgName = string.Format( "bg_battle_back_{0:D3}", DataManager.battle.bg );
		AssetBundleManager.Get().LoadRequest( typeof(Texture2D), "Bundle/Battle_BG", _bgName );
	}

	public void Initialize()
	{
		// アセットバンドルから、背景を取得して、反映.
		_bgBackMaterial.mainTexture = AssetBundleManager.Get().GetObject( typeof(Texture2D), _bgName ) as Texture2D;
		_bgBackMaterial.color 		= _bgColor;
		// Repeat wrapping makes UVs outside 0 to 1 tile the texture.
		_bgBackMaterial.mainTexture.wrapMode = TextureWrapMode.Repeat;

	}
	
	
	public void Update()
	{
		// 最前線にライン内に入ったかのチェック.
		bool existEnemyEnd = false;
		// Outside the Battle sequence, existEnemyEnd stays false, which also cancels an active
		// warning.
		if( _battleManager.GetBattleSequence() == BattleManager.eBattleSeq.Battle )
		{
			List<CharaBehavior> enemyArray = _battleManager.GetMemberList( eCharaType.ENEMY );
			foreach( CharaBehavior chara in enemyArray )
			{
				// The last column is groundWidth - 1, which is 5 on the normal field.
				if( chara.GroundX() == (groundWidth-1) )
				{
				    existEnemyEnd = true;
				    break;
                }
            }
        }

		// 陣地の色場を取る作為をいれる.
		switch( _bgColorMode )
		{
		case eBgColorMode.Normal:
		    // CheckTargetColor is evaluated first, so the colours keep easing every frame, and the
		    // warning starts only after they have reached their targets.
		    if( CheckTargetColor()&&existEnemyEnd )
		    {
				// Starting at 1.0 makes the first warning frame cross 1, so the alert sounds at
				// once.
				_bgColorCount		= 1.0f;
				_bgColorMode		= eBgColorMode.EndWarning;
            }
            break;
		case eBgColorMode.SkillDisp:
			CheckTargetColor();
			break;
		case eBgColorMode.SkillExec:
			_bgColorCount -= Time.deltaTime;
			if( _bgColorCount <= 0.0f )
			{
				_bgColorTarget	= _bgBaseColor;
				_charaColorTarget = Color.white;
				_bgColorMode	= eBgColorMode.Normal;
			}
			break;
		case eBgColorMode.EndWarning:
			if( existEnemyEnd )
			{
				// 警報.
				if( Time.timeScale > 0.01f ) _bgColorCount += Time.deltaTime / Time.timeScale;
				if( _bgColorCount > 1.0f )
				{
					_bgColorCount -= 1.0f;
					SoundManager.GetSePlayer().PlaySE("SE_BATTLE_ALERT");
				}
				// With c as the counter, par = 1 - |cos(pi*c)|: c = 0 gives the base colour, c =
				// 0.5 the full warning colour and c = 1 the base colour again, so there is one
				// pulse and one alert per real second.
				float par 		= 1.0f - Mathf.Abs( Mathf.Cos( Mathf.PI * _bgColorCount ) );
				ChangeBGColor( ( 1.0f - par ) * _bgBaseColor + par * _bgWarnColor );
            }
            else
            {
				// 警告取消.
				_bgColorMode	= eBgColorMode.Normal;	// 通常モードに。
            }
			break;
		}
	}

	public static Vector3 GetPos( int x, int z )
	{
		// X may reach one cell past either edge; z is kept to valid lines. Example: GetPos(2, 1)
		// gives (3.75, 0, 2.25).
		x = Mathf.Clamp( x, -1, groundWidth );
		z = Mathf.Clamp( z, 0, groundDepth-1 );

		Vector3 tPos = Vector3.zero;
		tPos.x = (x+0.5f)*boxWidth;
		tPos.z = (z+0.5f)*boxDepth;

		return tPos;
	}

	public static Vector3 GetPosNoClamp( int x, int z )
    {
        Vector3 tPos = Vector3.zero;
        tPos.x = (x + 0.5f) * boxWidth;
        tPos.z = (z + 0.5f) * boxDepth;

		return tPos;
	}

	public static float GetPosX( int x )
	{
		x = Mathf.Clamp( x, -1, groundWidth );
		float tPosX = (x+0.5f)*boxWidth;

		return tPosX;
	}

	public static float GetPosZ( int z )
    {
		z = Mathf.Clamp( z, 0, groundDepth-1 );
		float tPosZ = (z+0.5f)*boxDepth;

		return tPosZ;
	}
	
	public static float GetPosXMin()
	{
        float posxMin = 0.5f*boxWidth;
		return posxMin;
	}

	public static float GetPosXMax()
	{
        // Centre of the last column: 8.25 for width 6.
        float posxMax = (groundWidth-1+0.5f)*boxWidth;
		return posxMax;
	}

	public static float GetPosZMin()
	{
        float poszMin = 0.5f*boxDepth;
		return poszMin;
	}

	public static float GetPosZMax()
	{
        float poszMax = (groundDepth-1+0.5f)*boxDepth;
		return poszMax;
	}

	public static int GetGroundX( float x )
	{
		// The cast truncates toward zero: 4.0 gives 2, and any x from -1.5 up to 0 gives 0.
		return (int)( x * (1.0f/boxWidth) );
	}

	public static int GetGroundXMin()
	{
        int groundXMin = 0;
		return groundXMin;
	}

	public static int GetGroundXMax()
	{
        // Multiplying and then dividing by boxWidth gives groundWidth - 1, for example 5.
        int groundXMax = (int)( (groundWidth-1)*boxWidth*(1.0f/boxWidth) );
		return groundXMax;
	}

	public static int GetGroundZ( float z )
	{
		return (int)( z * (1.0f/boxDepth) );
	}

	public static int GetGroundZMin()
	{
        int groundZMin = 0;
		return groundZMin;
	}

	public static int GetGroundZMax()
	{
        int groundZMax = (int)( (groundDepth-1)*boxDepth*(1.0f/boxDepth) );
		return groundZMax;
	}

	public static Vector3 GetGroundPos( Vector3 pos )
	{
		// Converts a world position to a cell and returns that cell's centre, with GetPos's
		// clamping.
		int groundx = (int)( pos.x * (1.0f/boxWidth) );
		int groundz = (int)( pos.z * (1.0f/boxDepth) );

		return GetPos( groundx, groundz );
	}

	public static bool isInboundX( Vector3 pos )
	{
		// X bounds include both edges, while the Z and full checks below exclude them.
		if( pos.x >= 0 && pos.x <= groundWidth*boxWidth )
		{
			return true;
		}

		return false;
	}

	public static bool isInboundX( float posx )
	{
		if( posx >= 0 && posx <= groundWidth*boxWidth )
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Only the far right edge is tested.
	/// </summary>
	public static bool isEnemyOutbound( Vector3 pos )
	{
		if( pos.x > groundWidth*boxWidth )
		{
			return true;
		}

		return false;
	}

	public static bool isInboundZ( Vector3 pos )
	{
		if( pos.z > 0 && pos.z < groundDepth*boxDepth )
		{

			return true;
		}

		return false;
	}

	public static bool isInboundZ( float posz )
	{
		if( posz > 0 && posz < groundDepth*boxDepth )
		{
			return true;
		}

		return false;
	}

	public static bool isInbound( Vector3 pos )
	{
		if( pos.x > 0 && pos.x < groundWidth*boxWidth &&
		   pos.z > 0 && pos.z < groundDepth*boxDepth )
		{
			return true;
		}

		return false;
	}

	public static Rect GetInboundRect()
	{
		// On the normal field this is 9 by 4.4, the depth reduced by marginDepth.
		return new Rect( 0, 0, boxWidth*groundWidth, boxDepth*groundDepth-marginDepth );
	}

	public static int GetRandomLine()
	{
		return GetRandomLine( -1, 0 );
	}

	public static int GetRandomLine( int currentLine, int diffMax )
	{
		if( currentLine < 0 )
		{
			// Unity's integer Random.Range excludes the maximum, so this returns a line from 0 to
			// groundDepth - 1.
			return UnityEngine.Random.Range ( 0, groundDepth );
		}
		else
		{
			int diffMin = Mathf.Max( currentLine - diffMax, 0 );
			int diffTo  = Mathf.Min( currentLine + diffMax, groundDepth-1 );	// 指定ラインから一定間隔内のランダムラインを検索

			int newLine = UnityEngine.Random.Range( diffMin, diffTo );

			if( newLine == currentLine ) // 同じラインになってしまったら、指定ラインを飛ばす
			{
				newLine = diffTo;
			}

			return newLine;
		}
	}

	public static Vector3 GetOffsetChara()
	{
		return new Vector3( 0, 2, -2.2f );
	}

	public static Vector3 GetOffsetBoss()
	{
		return new Vector3( 0, 2, -2.9f );
	}

	/// <summary>
	/// FloatingBullet places its effect child at this offset.
	/// </summary>
	public static Vector3 GetOffsetEffect()
	{
		return new Vector3( 0, 3, -2.5f );
	}
	
	public static Vector3 GetOffsetEffectBack()
	{
		return new Vector3( 0, 0.8f, -0.5f );
	}
	
	public static Vector3 GetOffsetMarker()
	{
		return new Vector3( 0, 4, -3 );
	}
    public static Vector3 GetOffsetFieldObject()
    {
        return new Vector3(0, 2, -1.5f);
    }

	public Color GetCharaColor()
	{
		return _charaColor;
	}

	/// <summary>
	/// Sets only the targets; Normal mode then eases the colours back.
	/// </summary>
	public void ResetBGColor()
	{
		_bgColorTarget	= _bgBaseColor;
		_charaColorTarget = Color.white;
		_bgColorMode	= eBgColorMode.Normal;
	}

	// スキル使用で、カラー変える
	public void SetColorMode( eBgColorMode mode, Color bgCol, Color chrCol, float time, CharaBehavior ignoreChara )
	{
		// SkillExec applies the colours at once and uses time as its countdown; other modes reach
		// the colours gradually through CheckTargetColor.
		_bgColorMode	= mode;

		_bgColorTarget	= bgCol;
		_charaColorTarget = chrCol;
		_bgColorCount	= time;

		_skillChara	= ignoreChara;

		if( _bgColorMode == eBgColorMode.SkillExec )
		{
			ChangeBGColor( bgCol );
			ChangeCharaColor( chrCol, _skillChara );
		}
	}

	// スキル使用でカラー変える
	private void ChangeBGColor( Color bgCol )
	{
		_bgColor		= bgCol;
		_bgBackMaterial.color 		= _bgColor;
	}

	private void ChangeCharaColor( Color charaCol, CharaBehavior ignoreChara )
	{
		_charaColor		= charaCol;

		List<CharaBehavior> charaArr	= _battleManager.GetAllCharaList();
		charaArr.ForEach( delegate( CharaBehavior chr ) {
			if( chr != null )	// 無いはずないが
			{
				if( chr == ignoreChara )	// スキル発動者は、白で光らせる
				{
					chr._charaMat.SetBaseColor( Color.white );
				}
				else
				{
					chr._charaMat.SetBaseColor( _charaColor );
				}
			}
		});
	}

	// 目標の色に到達したか
	private bool CheckTargetColor()
	{
		bool result		= true;

		// A channel within 0.01 of its target counts as reached.
		float _SN		= 0.01f;
		// あまりに小さすぎて、1に収束できないから、0.1補正対策

		if( Mathf.Abs( _bgColor.r-_bgColorTarget.r ) > _SN ||
		    Mathf.Abs( _bgColor.g-_bgColorTarget.g ) > _SN ||
		    Mathf.Abs( _bgColor.b-_bgColorTarget.b ) > _SN )
		{
			// Each call closes 10% of the remaining gap: from a gap of 1.0 it takes 44 calls to
			// get within 0.01.
			ChangeBGColor( _bgColor + (_bgColorTarget-_bgColor)*marginDepth );
			result	= false;
		}
		if( Mathf.Abs( _charaColor.r-_charaColorTarget.r ) > _SN ||
		    Mathf.Abs( _charaColor.g-_charaColorTarget.g ) > _SN ||
		    Mathf.Abs( _charaColor.b-_charaColorTarget.b ) > _SN )
		{
			ChangeCharaColor( _charaColor + (_charaColorTarget-_charaColor)*marginDepth, _skillChara );
			result	= false;
		}

		return result;
	}

	// BGの番号を取得.
	public int GetStageNo()
	{
		return DataManager.battle.bg;
	}

	public void DispEndLine( bool flag )
	{
		_bgEndLine.SetActive( flag );
	}

	public void DispGridLine( bool flag )
	{
        _bgGrid.SetActive( flag );
	}

    // 地面マネージャー.
    static GroundManager _mgr = null;
    // 地面の幅.
    static int _groundWidth = 6;
    public static int groundWidth { get { return _groundWidth; } }
    // 地面の奥行き
    static int _groundDepth = 3;
    public static int groundDepth { get { return _groundDepth; } }
    // プレイヤーサイドの領地の幅.
    static int _playerAreaWidth = 3;
    public static int playerAreaWidth { get { return _playerAreaWidth; } }
    // プレイヤーサイドの領地の奥行き.
    static int _playerAreaDepth = 4;
    public static int playerAreaDepth { get { return _playerAreaDepth; } }
    // フロントラインがどこか(ここを背にしてプレイヤー側を領地とする)
    public static int _frontLine = groundWidth - playerAreaWidth;
    public static int frontLine { get { return _frontLine; } }   // 背にしているライン = プレイヤー側の領地. playerAreaWidthが画面タッチの領地幅
}// class GroundManager
