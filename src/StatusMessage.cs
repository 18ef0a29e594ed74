/*
 * A short-lived pop-up that shows one status effect, either as an icon or as a fixed text label on
 * a tinted base sprite. StatusGage creates it, calls SetStatus, queues it, and later calls Show.
 * It starts inactive, and once shown it destroys itself as soon as its animation stops playing.
 */
using UnityEngine;

public class StatusMessage : MonoBehaviour
{
	public UISprite _baseSprite = null;
	public UILabel _baseText = null;
	public UISprite _iconSprite = null;

	/// <summary>
	/// StatusGage adds its message depth offset to each of these widgets, so every entry must be
	/// assigned.
	/// </summary>
	public UIWidget[] _wigetList = new UIWidget[3];

	private Transform _myTrans = null;
	private Animation _myAnim = null;
	private bool _invalid = false;

	public enum eStatusType
	{
		Critical = 0,
		Counter,
		Miss,
		AttackUp,
		GuardUp,
		RegistUp,
		WeaponUp,
		Poison,
		Blind,
		Bone,
		Slow,
		Freeze,
		Down,
		Silent,
		Curse,
		Crackup,
		Cancel,
		GuardBreak,
		HuntPowerup,		
	}

	public void Awake()
	{
		_myTrans = transform;
		_myAnim = animation;
		_invalid = false;

		// Deactivated at once so that it stays invisible, and Update stays idle, until Show is
		// called.
		gameObject.SetActive(false);
	}

	public void Update()
	{
		// While the battle is paused the pop-up is kept, even if its animation has stopped.
		if (BattleManager.Get().IsPause())
		{
			return;
		}

		// Destroys itself on the first unpaused frame where its Animation is not playing.
		if (!_myAnim.isPlaying)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Only the invalid flag is stored; its overlay is added later, in Show.
	/// </summary>
	public void SetStatus(eStatusType type, bool invalid)
	{
		// 毎回やるのは負担だけど・・・。
		_invalid = invalid;

		// Icon cases enable the icon sprite and hide the label. The last three cases show a fixed
		// text label at a set scale instead. Each case also tints the base sprite.
		switch (type)
		{
		case eStatusType.Critical:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status01";
			_baseSprite.color = new Color(1.0f, 0.35f, 0.0f, 1.0f);
			break;
		case eStatusType.Counter:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status02";
			_baseSprite.color = new Color(1.0f, 0.82f, 0.0f, 1.0f);
			break;
		case eStatusType.Miss:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status07";
			_baseSprite.color = new Color(0.18f, 0.06f, 0.22f, 1.0f);
			break;
		case eStatusType.AttackUp:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status03";
			_baseSprite.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
			break;
		case eStatusType.GuardUp:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status04";
			_baseSprite.color = new Color(0.53f, 1.0f, 0.75f, 1.0f);
			break;
		case eStatusType.RegistUp:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status06";
			_baseSprite.color = new Color(0.0f, 0.75f, 1.0f, 1.0f);
			break;
		case eStatusType.WeaponUp:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status05";
			_baseSprite.color = new Color(0.0f, 1.0f, 0.45f, 1.0f);
			break;
		case eStatusType.Poison:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status08";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Blind:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status12";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Bone:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status10";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Slow:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status09";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Freeze:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status11";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Down:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status13";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		case eStatusType.Silent:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status15";
			_baseSprite.color = new Color(0.8f, 0.6f, 0f, 1.0f);
			break;
		case eStatusType.Curse:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status16";
			_baseSprite.color = new Color(0.88671875f, 0.21484375f, 0.83984375f, 1.0f);
			break;
		case eStatusType.Crackup:
			_iconSprite.enabled = true;
			_baseText.enabled = false;
			_iconSprite.spriteName = "btl_gui_Status18";
			_baseSprite.color = new Color(0.35f, 0.13f, 0.47f, 1.0f);
			break;
		// The label scale is set here because it is not set for the icon cases.
		case eStatusType.Cancel:
			_iconSprite.enabled = false;
			_baseText.enabled = true;
			_baseText.text = "리셋";
			_baseText.transform.localScale = new Vector3(60.0f, 60.0f, 1.0f);
			_baseSprite.color = new Color(0.9f, 0.1f, 0.1f, 1.0f);
			break;
		case eStatusType.GuardBreak:
			_iconSprite.enabled = false;
			_baseText.enabled = true;
			_baseText.text = "방어무시";
			_baseText.transform.localScale = new Vector3(60.0f, 60.0f, 1.0f);
			_baseSprite.color = new Color(0.2f, 0.2f, 0.9f, 1.0f);
			break;
		case eStatusType.HuntPowerup:
			_iconSprite.enabled = false;
			_baseText.enabled = true;
			_baseText.text = "集中攻撃";
			_baseText.transform.localScale = new Vector3(50.0f, 50.0f, 1.0f);
			_baseSprite.color = new Color(0.9f, 0.1f, 0.1f, 1.0f);
			break;
		}
		// Runs even when the icon is disabled, resizing the sprite to its current sprite name.
		_iconSprite.MakePixelPerfect();
	}

	/// <summary>
	/// pos is used as the local position under the parent gauge, raised 25 units so the pop-up sits
	/// above it.
	/// </summary>
	public void Show(Vector3 pos)
	{
		// 十分上に表示されるようにする。
		pos.y += 25.0f;

		_myTrans.localPosition = pos;

		gameObject.SetActive(true);

		// 無効表示する場合
		if (_invalid)
		{
			// The invalid overlay is created as a child of this pop-up with its z lowered by one,
			// so it is destroyed together with the pop-up.
			GameObject obj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Battle/StatusMessage_Invalid") as GameObject);
			Transform t = obj.transform;
			Vector3 temp = t.localPosition;
			--temp.z;
			t.localPosition = temp;
		}
	}
}
