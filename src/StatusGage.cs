/*
 * Draws a battle character's floating HP gauge and queues the damage, result and status pop-ups
 * that appear over it. Initialize parents the gauge under the interface manager's indicator, sizes
 * and tints it, and records each widget's starting depth. After that, UpdatePosition must be
 * called to track the character on screen and re-sort depth. SetHPGage and SetExperience start
 * animations that Update advances each frame. SetResultText and SetResultStatus queue pop-ups,
 * which Update releases one at a time at a fixed interval.
 */
using UnityEngine;
using System.Collections;

public class StatusGage : MonoBehaviour
{
	// HP関連
	public Transform _objGageBase = null;	// "DamageGage_Base"
	public Transform _nullGageDamage = null;			// NULL "gage_anchor"
	public Transform _nullGageHP = null;				// NULL "hp_anchor"
	public UISprite _sprFrame = null;					// "btl_gui_HPguageBox_??"
	public UISprite _sprJemFrame = null;				// "btl_gui_HPguageJem_??"
	public UISprite _sprJem = null;						// "btl_gui_Jem_0?"
	public UISprite _sprHP = null;						// "btl_gui_Hpgage_0?"
	public UISprite _sprGuest = null;					// "btl_gui_SPguest_logo_01"
	// オプションアイコン関連
	public GameObject _nullJem = null;					// NULL
	public GameObject _nullNoSkill = null;				// NULL
	public GameObject _nullOtherIcon = null;			// NULL "_nullOtherIcon"
	public UISprite _sprIconCase = null;				// "icon_case"
	public UISprite _sprIconCaseEffect = null;			// "icon_case_effect"
	public UISprite _sprIcon = null;					// "icon"
	/// <summary>
	/// Every entry must be assigned, because Initialize reads each depth and UpdatePosition
	/// rewrites each one.
	/// </summary>
	public UIWidget[] _widgetList = new UIWidget[10];
	// 経験値関連
	private eDisplayType _displayType = eDisplayType.Life;			// 表示パターン
	// ジェム関連
	private eJemDispType _jemDispType = eJemDispType.None;
	/// <summary>
	/// The jem sprite alternates between these two names while its timer runs, and rests on the
	/// first name when the timer has expired.
	/// </summary>
	private string _jemNameEnable= "btl_gui_Jem_01";
	private string _jemNameFlash = "btl_gui_Jem_01a";
	/// <summary>
	/// Seconds of jem display left, set by SetSPJem; at 2 seconds or less the flashing speeds up.
	/// </summary>
	private float _jemCounter = 0.0f;
	private float _jemDefScale;

	/// <summary>
	/// Full-gauge HP value; gauge widths are HP divided by this, and SetHPGage rejects any HP above
	/// it.
	/// </summary>
	public int _maxHPVal = 100;						// キャラ自体の最大HPの値

	private Transform _myTrans = null;
	/// <summary>
	/// HP value the gauge is heading to; the HP bar only matches it once the animation has
	/// finished.
	/// </summary>
	private int _currentHP = 100;					// 現在のHPゲージ
	/// <summary>
	/// Animated position of the trailing damage bar, in HP units; it lags behind _currentHP and
	/// catches up in AnimateHPGage.
	/// </summary>
	private float _currentDamage = 100.0f;			// 現在のダメージゲージ
	private float _animHPCounter = 0.0f;			// HPアニメ開始までのカウンタ
	private float _gageAnimSpeed = 0.0f;			// ゲージ表示速度
	private bool _animateGage = false;				// ゲージ表示アニメ中か
	private float _currentExpRate = 0.0f;			// 現在の経験値
	private float _targetExpRate = 0.0f;			// 目標になる経験値
	private int _currentLevel = 0;					// 経験値自由度

	/// <summary>
	/// Holds created TxtDamage objects until Update shows them, at most one every 0.25 seconds.
	/// </summary>
	private Queue _damageQueue = null;				// ダメージテキスト表示
	private Queue _statusQueue = null;				// ステータステキスト表示
	/// <summary>
	/// A negative value means the next queued damage text may appear at once; a positive value is
	/// the wait in seconds.
	/// </summary>
	private float _counter = -1.0f;					// 時間
	private float _counterStat = -1.0f;				// 時間

	private readonly float _defaultTxtPosZ = -10.0f;
	private float _txtPosZ = 0.0f;

	/// <summary>
	/// Base depth added to every widget's saved depth, so that player and enemy gauges sort into
	/// separate bands.
	/// </summary>
	private readonly int _depthPlayer = -10000;		// HPゲージの基本深度
	private readonly int _depthEnemy = -20000;		// HPゲージの基本深度
	private readonly float _depthYScale = 200.0f;
	private readonly int _depthDiff = 8;
	private readonly int _depthMessage = -5000;

	private Vector3 _offset3DPosition;
	private float _gaugeScale;

	/// <summary>
	/// Zero means the icon is not blinking; otherwise it is a frame count that Update advances by
	/// one each frame.
	/// </summary>
	private int _bOtherIconBlinkClunt;
	private eCharaType _widgetType;
	/// <summary>
	/// Depths the widgets had at Initialize, so that UpdatePosition adds offsets to a fixed base
	/// and does not pile them up frame after frame.
	/// </summary>
	private int[] _widgetDepth;

	private enum eDisplayType
	{
		Life = 0,
		Experience,
	}

	private enum eJemDispType
	{
		None = 0,
		Enable,
	}

	private readonly static string[] _frameName = {
		"btl_gui_HPguageBox_01",
		"btl_gui_HPguageBox_03",
		"btl_gui_HPguageBox_02"
	};

	private readonly static string[] _jemFrameName = {
		"btl_gui_HPguageJem_01",
		"btl_gui_HPguageJem_01",
		"btl_gui_HPguageJem_02"
	};

	internal Vector3 offset3D
	{
		get{
			return _offset3DPosition;
		}

		set{
			_offset3DPosition = value;
		}
	}
	
	/// <summary>
	/// _sprJem must already be assigned, because its prefab scale is stored here and restored when
	/// the jem timer runs out.
	/// </summary>
	public void Awake()
	{
		_displayType = eDisplayType.Life;
		_jemDispType = eJemDispType.None;
		_jemDefScale = _sprJem.transform.localScale.x;
		_currentHP = 100;
		_currentDamage = 100.0f;
		_animHPCounter = 0.0f;
		_animateGage = false;

		_damageQueue = new Queue(20);
		_statusQueue = new Queue(20);
		_counter = -1.0f;
		_counterStat = -1.0f;
		_txtPosZ = _defaultTxtPosZ;

		_bOtherIconBlinkClunt = 0;

		// Starts hidden, so Update does nothing until Initialize or UpdatePosition finds the
		// indicator parent and activates the object.
		gameObject.SetActive( false );
	}

	public void OnDestroy()
	{
		_myTrans = null;
		_damageQueue = null;
		_statusQueue = null;
	}

	/// <summary>
	/// Runs the active bar animation, the jem flash, the two pop-up queues and the icon blink, in
	/// that order.
	/// </summary>
	public void Update()
	{
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		switch (_displayType)
		{
			case eDisplayType.Life:
				UpdateLife();						// ダメージ表示（赤じゃないの）
				break;
			case eDisplayType.Experience:
				UpdateExperience();
				break;
		}
		UpdateChain();

		if (_damageQueue.Count > 0)
		{
			// A negative counter lets the first queued text appear on the same frame it was
			// queued; each later one waits 0.25 seconds.
			if (_counter < 0.0f)
			{
				TxtDamage txtDmg = (TxtDamage)_damageQueue.Dequeue();
				Vector3 pos = _myTrans.position;
				pos.z = _txtPosZ;
				txtDmg.Show(pos);
				_counter = 0.25f;
			}
			else
			{
				_counter -= Time.deltaTime;
			}
		}
		else
		{
			// With the queue empty, the last interval finishes and the counter drops to -1, so the
			// next text appears at once.
			if (_counter > 0.0f)
			{
				_counter -= Time.deltaTime;
				if (_counter <= 0.0f)
				{
					_counter = -1.0f;
					_txtPosZ = _defaultTxtPosZ;
				}
			}
		}

		// The status counter only runs while messages are waiting; from its starting -1, the first
		// one appears at once, and later ones are 0.5 seconds apart.
		if (_statusQueue.Count > 0)
		{
			_counterStat -= Time.deltaTime;
			if (_counterStat < 0.0f)
			{
				StatusMessage message = (StatusMessage)_statusQueue.Dequeue();
				message.Show(_myTrans.position);
				_counterStat = 0.5f;
			}
		}
		if (_bOtherIconBlinkClunt > 0)
		{
			// Toggles on frames where count / 3 is even: counts 1–2, then 6–8, then 12–14. A
			// three-toggle block leaves the icon in the opposite state, so it flips every six
			// frames.
			if (((_bOtherIconBlinkClunt / 3) % 2) == 0)
			{
				_nullOtherIcon.SetActive(!_nullOtherIcon.activeSelf);
			}
			++_bOtherIconBlinkClunt;
		}
	}

	/// <summary>
	/// Once the gauge is animating, waits out the delay from SetHPGage before moving the bars.
	/// </summary>
	private void UpdateLife()
	{
		if (_animateGage)
		{
			if (_animHPCounter > 0.0f)
			{
				_animHPCounter -= Time.deltaTime;
			}
			else
			{
				AnimateHPGage();
			}
		}
	}

	/// <summary>
	/// Rates are level plus fraction; the fraction fills the bar. Example: base 2.7, target 3.4,
	/// speed 0.7 per second. The bar fills from 0.7, wraps when the value passes 3.0 (firing
	/// "LEVELUP!" once), and stops at 0.4 after about one second.
	/// </summary>
	private void UpdateExperience()
	{
		if (_animateGage)
		{
			_currentExpRate += _gageAnimSpeed * Time.deltaTime;

			// The value is clamped to the target so that the last frame cannot overshoot it and
			// produce an extra level-up.
			if (_currentExpRate > _targetExpRate)
			{
				_currentExpRate = _targetExpRate;
				_animateGage = false;
			}

			int temp = (int)_currentExpRate;
			SetExpScale(_currentExpRate - temp);

			if (temp > _currentLevel)
			{
				_currentLevel = temp;
				SetResultText("LEVELUP!", new Color(0.99f, 0.45f, 0.09f));
			}
		}
	}
	
	/// <summary>
	/// Drives the jem flash. The sprite swaps whenever bit 4 of the scaled timer changes. At ×100
	/// that is every 0.16 seconds; at 2 seconds or less the scale is ×200, so the swap comes every
	/// 0.08 seconds.
	/// </summary>
	private void UpdateChain()
	{
		if (_jemDispType == eJemDispType.None)
		{
			return;
		}

		if (_jemCounter > 0.0f)
		{
			_jemCounter -= Time.deltaTime;
			if (_jemCounter <= 2.0f)
			{
				_sprJem.spriteName = (((int)(_jemCounter * 200)) & (1 << 4)) == 0 ? _jemNameEnable : _jemNameFlash;
			}
			else
			{
				_sprJem.spriteName = (((int)(_jemCounter * 100)) & (1 << 4)) == 0 ? _jemNameEnable : _jemNameFlash;
			}
		}
		else
		{
			// After the timer expires, scale and sprite are reset every frame until SetSPJem turns
			// the jem off.
			_sprJem.transform.localScale = new Vector3(_jemDefScale, _jemDefScale, _jemDefScale);
			_sprJem.spriteName = _jemNameEnable;
		}
	}

	// =============================================================================
	//  初期化
	// =============================================================================
	public void Initialize(int hp, Vector3 pos3d, Vector3 offset3d, float scale, eCharaType type, bool isHelper, bool isFriend, bool isSPHelper)
	{
		_myTrans = transform;

		// Without an indicator parent the gauge stays inactive, and UpdatePosition retries the
		// lookup later.
		Transform tranParentUi = InterfaceManager.Get().GetParentIndicator();
		if (tranParentUi != null)
		{
			gameObject.SetActive(true);
			SetParent(tranParentUi);
		}
		
		// The HP bar and damage bar both start full at hp, so no trailing damage shows on the
		// first frame.
		SetHPScale(hp);
		SetDamageScale(hp);

		_currentHP = hp;
		_currentDamage = hp;
		_animateGage = false;
		_animHPCounter = 0.0f;
		_gageAnimSpeed = 0.0f;

		// HPゲージの位置を調整。
		Vector3 temp = _objGageBase.localPosition;
		// Shifts the gauge left in proportion to its scale.
		temp.x = -50 * scale;
		temp.z = 3.0f;
		_objGageBase.localPosition = temp;
		
		// HPゲージの大きさを調整。
		_objGageBase.localScale = new Vector3( scale, scale, 1.0f );
		
		// HPゲージの色を調整。
		_sprFrame.spriteName = _frameName[isHelper ? 2 : (int)type];
		// Helpers always use entry 2; otherwise the enum value of type is the array index, so it
		// must fall within 0–2.
		_sprJemFrame.spriteName = _jemFrameName[isHelper ? 2 : (int)type];

		_widgetType = type;

		int lenWidget = _widgetList.Length;
		// Snapshot of the widget depths for UpdatePosition; it is taken before UpdatePosition
		// runs, which needs it.
		_widgetDepth = new int[lenWidget];
		for (int i = 0; i < lenWidget; ++i)
		{
			_widgetDepth[i] = _widgetList[i].depth;
		}
		
		_offset3DPosition = offset3d;
		_gaugeScale = scale;

		if (tranParentUi != null)
		{
			UpdatePosition(pos3d, 0, false);
		}

		// ゲージの色を変える
		if (type == eCharaType.ENEMY)
		{
			_nullJem.SetActive(false);
			_sprHP.color = new Color(1.0f, 0.78f, 0.0f);
			_sprGuest.gameObject.SetActive(false);
		}
		else
		{
			// Friend helpers keep the jem slot; the guest logo is the SP one whenever isSPHelper
			// is true, and otherwise depends on isFriend.
			if (isHelper)
			{
				_nullJem.SetActive(isFriend); 
				_sprGuest.gameObject.SetActive(true);
				_sprGuest.spriteName = isSPHelper ? "btl_gui_SPguest_logo_01" : ( isFriend ? "btl_gui_guest_logo_02" : "btl_gui_guest_logo_01" );
			}
			else
			{
				_sprGuest.gameObject.SetActive(false);
			}
		}

		_sprJem.gameObject.SetActive(false);
		_nullNoSkill.SetActive(false);
	}

	// 3d の位置をもとにgui向けに変換して反映。
	public void UpdatePosition(Vector3 pos3d, int index, bool bClamp)
	{
		// Repeats the parenting from Initialize when the indicator parent was missing then.
		// Initialize must still have run first, for _myTrans and the saved depths.
		if (!gameObject.activeInHierarchy)
		{
			Transform tranParentUi = InterfaceManager.Get().GetParentIndicator();
			if (tranParentUi == null)
			{
				return;
			}
			gameObject.SetActive(true);
			SetParent(tranParentUi);
		}

		float groundWidth = GroundManager.groundWidth;
		pos3d += _offset3DPosition;
		// Keeps the anchor inside the ground area before projection, using a wider margin for
		// gauges scaled above 1.
		if (bClamp)
		{
			if (_gaugeScale > 1.0f)
			{
				pos3d.x = Mathf.Clamp(pos3d.x, 0.75f, groundWidth * 1.5f - 0.5f);
			}
			else
			{
				pos3d.x = Mathf.Clamp(pos3d.x, 0.35f, groundWidth * 1.5f - 0.2f);
			}
		}
		Vector3 posGui = CameraManager.Get().GetPositionWorldToGui(pos3d);
		posGui.z = 0.0f;
		_myTrans.position = posGui;
		// Caps the gauge's local height at 300 so a clamped gauge cannot rise past that line.
		if (bClamp)
		{
			if (_myTrans.localPosition.y > 300.0f)
			{
				Vector3 temp = _myTrans.localPosition;
				temp.y = Mathf.Min(temp.y, 300.0f);
				_myTrans.localPosition = temp;
			}
		}

		// HPゲージの深度を調整。
		int depth = _widgetType == eCharaType.PLAYER ? _depthPlayer : _depthEnemy;
		int lenWidget = _widgetList.Length;
		int height = Screen.height;
		for (int i = 0; i < lenWidget; ++i)
		{
			// Depth falls as screen height rises. Example: posGui.y 0.1 at a screen height of 1000
			// gives (int)100 × -20 = -2000. Adding index × 10 separates gauges that share the same
			// height.
			_widgetList[i].depth = _widgetDepth[i] + depth + (int)(-(int)(posGui.y * height) * 20.0f + index * 10);
		}
	}

	// =============================================================================
	//  HPゲージ制御
	// =============================================================================
	public void SetHPGage( int hp )
	{
		// While the experience bar is shown, HP changes are ignored.
		if (_displayType != eDisplayType.Life)
		{
			return;
		}

		// Rejects values equal to the current target, and values outside 0 to _maxHPVal.
		if ((_currentHP == hp) || (hp < 0) || (hp > _maxHPVal))
		{
			return;
		}

		// HPゲージのアニメ速度を算出する。
		float diff = 0.0f;
		// Damage case: the HP bar jumps to the new value at once, and the damage bar drains toward
		// it after a 0.2 second delay. An already running delay is not restarted.
		if (hp < _currentHP)
		{
			SetHPScale(hp);
			diff = ((float)_currentHP - (float)hp);

			if ( _animHPCounter <= 0.0f )
			{
				_animHPCounter = 0.2f;
			}
		}
		else
		{
			// Heal case: the damage bar snaps to the old HP, then both bars rise together with no
			// delay.
			_currentDamage = (float)_currentHP;
			SetDamageScale(_currentDamage);
			diff = ((float)hp - (float)_currentHP);
			_animHPCounter = 0.0f;
		}
		// Speed is chosen so the bar covers the gap in about 0.3 seconds. Example: 80 to 50 gives
		// a diff of 30, so 100 HP per second.
		_gageAnimSpeed = diff / 0.3f;

		// アニメ開始。
		_currentHP = hp;
		_animateGage = true;
	}

	/// <summary>
	/// Disabling only hides the sprite; enabling also restarts the flash timer, even while the jem
	/// is already shown.
	/// </summary>
	public void SetSPJem(ELEMENT_TYPE type, bool isEnable, float time)
	{
		if (!isEnable)
		{
			if (_jemDispType != eJemDispType.None)
			{
				_jemDispType = eJemDispType.None;
				_sprJem.gameObject.SetActive(false);
			}
		}
		else
		{
			if (_jemDispType == eJemDispType.None)
			{
				_jemDispType = eJemDispType.Enable;
				_sprJem.gameObject.SetActive(true);
			}
			_jemCounter = time;
		}
	}

	
	///	SILENT 状態の指定
	public void SetSilent2D( bool bSilent )
	{
		// Only switches the no-skill marker when its state differs from the requested one.
		if( bSilent )
		{
			if( !_nullNoSkill.activeInHierarchy )
			{
				_nullNoSkill.SetActive( true );
			}
		}
		else
		{
			if( _nullNoSkill.activeInHierarchy )
			{
				_nullNoSkill.SetActive( false );
			}
		}
	}

	// -------------------------------------------------------
	// 経験値バー系
	// -------------------------------------------------------
	// 経験値バーに切り替える
	public void SetExperience(float baseRate, float targetRate, string msg, bool maxLv)
	{
		// From here on SetHPGage is ignored and the HP bar shows the experience fraction.
		_displayType = eDisplayType.Experience;

		// At max level the bar is drawn full and "MAX" is shown; the level-up animation is
		// skipped.
		if (maxLv)
		{
			SetExpScale(1.0f);
			SetResultText("MAX", Color.red);
		}
		else
		{
			_currentExpRate = baseRate;
			_targetExpRate = targetRate;
			_currentLevel = (int)_currentExpRate;
			SetExpScale(_currentExpRate - _currentLevel);

			// A speed equal to the total difference makes the animation last about one second,
			// whatever the size of the gain.
			_gageAnimSpeed = targetRate - baseRate;
			_animateGage = true;
			SetResultText(msg, Color.yellow);
		}

		// The HP bar sprite is recoloured yellow while it shows experience.
		UISlicedSprite sprite = _nullGageHP.GetComponentInChildren<UISlicedSprite>();
		sprite.color = Color.yellow;

		_nullJem.SetActive(false);
	}
	

	public int GetCurrentHP()
	{
		return _currentHP;
	}

	/// <summary>
	/// Each overload fills in a default and passes on; all of them end in the overload that takes
	/// the prefab path.
	/// </summary>
	public void SetResultText(string txt, Color col)
	{
		SetResultText(txt, col, 1.0f);
	}

	public void SetResultText(string txt, Color col, float scale)
	{
		SetResultText(txt, col, scale, TxtDamage.eMoveType.Normal, TxtDamage.eIconType.None);
	}

	public void SetResultText(string txt, Color col, float scale, TxtDamage.eMoveType type, TxtDamage.eIconType icon)
	{
		SetResultText(txt, col, scale, type, icon, null);
	}

	public void SetResultText(string txt, Color col, float scale, TxtDamage.eMoveType type, TxtDamage.eIconType icon, string icon_char)
	{
		SetResultText(txt, col, scale, type, icon, icon_char, "2D/Prefab/Battle/TxtDamage");
	}

	public void SetResultText_SystemFont(string txt, Color col)
	{
		SetResultText_SystemFont(txt, col, 1.0f);
	}
	
	public void SetResultText_SystemFont(string txt, Color col, float scale)
	{
		SetResultText_SystemFont(txt, col, scale, TxtDamage.eMoveType.Normal, TxtDamage.eIconType.None);
	}
	
	public void SetResultText_SystemFont(string txt, Color col, float scale, TxtDamage.eMoveType type, TxtDamage.eIconType icon)
	{
		SetResultText_SystemFont(txt, col, scale, type, icon, null);
	}

	/// 文字列表示系統フォントだった時、高速で「%」が表示ブロックするので無理矢理回避
	public void SetResultText_SystemFont(string txt, Color col, float scale, TxtDamage.eMoveType type, TxtDamage.eIconType icon, string icon_char)
	{
		SetResultText(txt, col, scale, type, icon, icon_char, "2D/Prefab/Battle/TxtDamageSystemFont");
	}

	public void SetResultText(string txt, Color col, float scale, TxtDamage.eMoveType type, TxtDamage.eIconType icon, string icon_char, string prefab)
	{
		// Nothing is created while the gauge base is hidden through SetActive.
		if (!_objGageBase.gameObject.activeInHierarchy)
		{
			return;
		}

		// Loaded as a child of this gauge; it stays hidden until Update shows it.
		GameObject obj = NGUITools.AddChild(_myTrans.gameObject, Resources.Load(prefab) as GameObject);
		TxtDamage target = obj.GetComponent<TxtDamage>();

		target.SetDamageTxt(txt, col, scale, type, icon, icon_char);

		UIWidget[] widgets = target._wigetList;
		// Moves the pop-up's widgets into the message depth band.
		for (int i = 0, max = widgets.Length; i < max; ++i)
		{
			widgets[i].depth += _depthMessage;
		}

		_damageQueue.Enqueue(target);
	}

	/// <summary>
	/// Works like SetResultText, but feeds the slower status queue.
	/// </summary>
	public void SetResultStatus(StatusMessage.eStatusType type, bool invalid = false)
	{
		if (!_objGageBase.gameObject.activeInHierarchy)
		{
			return;
		}

		GameObject obj = NGUITools.AddChild(_myTrans.gameObject, Resources.Load("2D/Prefab/Battle/StatusMessage") as GameObject);
		StatusMessage target = obj.GetComponent<StatusMessage>();
		target.SetStatus(type, invalid);

		UIWidget[] widgets = target._wigetList;
		for (int i = 0, max = widgets.Length; i < max; ++i)
		{
			widgets[i].depth += _depthMessage;
		}

		_statusQueue.Enqueue(target);
	}

	/// <summary>
	/// Hides or shows only the gauge base; this component keeps updating, but new pop-ups are
	/// refused while the base is hidden.
	/// </summary>
	public void SetActive(bool active)
	{
		_objGageBase.gameObject.SetActive(active);
	}

	// =============================================================================
	//  HPゲージのプライベート系関数
	// =============================================================================
	
	private void SetParent(Transform parent)
	{
		// Resets local position, rotation and scale so the gauge starts at the parent's origin;
		// UpdatePosition then places it.
		_myTrans.parent = parent;
		_myTrans.localPosition = Vector3.zero;
		_myTrans.localRotation = Quaternion.identity;
		_myTrans.localScale = Vector3.one;
	}
	
	private void SetHPScale(float val)
	{
		// Width is HP divided by max HP, capped at 1 but not floored. Example: 50 of 100 gives a
		// width of 0.5.
		float rate = (1.0f / (float)_maxHPVal) * val;
		if (rate > 1.0f)
		{
			rate = 1.0f;
		}
		Vector3 temp = _nullGageHP.localScale;
		temp.x = rate;
		_nullGageHP.localScale = temp;
	}
	
	private void SetDamageScale(float val)
	{
		float rate = (1.0f / (float)_maxHPVal) * val;
		if (rate > 1.0f)
		{
			rate = 1.0f;
		}
		Vector3 temp = _nullGageDamage.localScale;
		temp.x = rate;
		_nullGageDamage.localScale = temp;
	}

	/// <summary>
	/// Writes the fraction straight into the HP bar width and collapses the damage bar, so no
	/// trailing segment shows.
	/// </summary>
	private void SetExpScale(float val)
	{
		Vector3 temp = _nullGageHP.localScale;
		temp.x = val;
		_nullGageHP.localScale = temp;

		SetDamageScale(0.0f);
	}

	private void AnimateHPGage()
	{
		float target = 0.0f;
		// A damage bar above the HP target means damage is being shown. Otherwise this is a heal,
		// and both bars rise together.
		if (_currentHP < _currentDamage)
		{
			// ダメージ表示ゲージをアニメさせる。
			target = _currentDamage - _gageAnimSpeed * Time.deltaTime;
			// The bar snaps to the target when the next step would overshoot it, and that ends the
			// animation.
			if (target < _currentHP)
			{
				_currentDamage = _currentHP;
				_animateGage = false;
			}
			else
			{
				_currentDamage = target;
			}
			SetDamageScale(_currentDamage);
		}
		else
		{
			// HPゲージをアニメさせる。
			target = _currentDamage + _gageAnimSpeed * Time.deltaTime;
			if (target > _currentHP)
			{
				_currentDamage = _currentHP;
				_animateGage = false;
			}
			else
			{
				_currentDamage = target;
			}
			SetHPScale(_currentDamage);
			SetDamageScale(_currentDamage);
		}
	}
	
	/// <summary>
	/// Only changes the icon's active state when it differs from the requested one.
	/// </summary>
	public void enableOtherIcon(bool enable)
	{
		if (_nullOtherIcon.activeSelf != enable)
		{
			_nullOtherIcon.SetActive(enable);
		}
	}
	
	public void setOtherIcon(string name)
	{
		_sprIcon.spriteName = name;
	}
	
	public void setOtherIconBlink(bool blink)
	{
		// A second request to blink does not restart the count. Stopping resets the count and
		// re-enables the case effect sprite, but leaves the icon in whatever state the blink last
		// set.
		if (blink && _bOtherIconBlinkClunt <= 0)
		{
			_bOtherIconBlinkClunt = 1;
			_sprIconCaseEffect.enabled = false;
		}
		else if (blink == false)
		{
			_bOtherIconBlinkClunt = 0;
			_sprIconCaseEffect.enabled = true;
		}
	}
}
