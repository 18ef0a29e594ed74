using UnityEngine;

// The battle's panel of the chosen character, sliding in over the field: its portrait, name, HP and skill, the
// skill and range buttons' handlers, and the portrait's flick collider. A finished backward slide hides it.
public class PanelCharaInfo : MonoBehaviour
{
	// Where the next character's panel comes from when the choice moves on the field.
	public enum eAnimDir
	{
		kDIR_NONE,
		kDIR_RIGHT,
		kDIR_LEFT,
		kDIR_UP,
		kDIR_DOWN,
	}

	const float CHANGE_TIME = 0.2f;		// the slide of a change of character
	const float CHANGE_DIST = 200f;

	public UITweener _tweener;
	public GameObject _nullContent;		// what slides on a change of character
	public UITexture _texFace;
	public UILabel _txtName;
	public UILabel _txtHP;
	public UILabel _txtSkill;
	public Collider _flickCollider;

	CharaBehavior _currentChara;
	Vector3 _changeFrom;
	float _changeTime;

	void Awake()
	{
		_tweener.eventReceiver = gameObject;
		_tweener.callWhenFinished = "TweenEnd";
	}

	// Shows chara in the panel, sliding the panel in when it is out.
	public void BringPanelIn(CharaBehavior chara)
	{
		_currentChara = chara;
		if (chara == null) return;
		charaParameter cp = DataManager.chara.get(chara._param.cid);
		// The active skill: the first of the fighter's skills that gives no ability (as BattleParam takes it).
		skillParameter sp = System.Array.Find(chara._param.getListSkill(), s => s.ability == ABILITY_TYPE.NONE);
		_txtName.text = cp != null ? cp.name : string.Empty;
		_txtSkill.text = sp != null ? sp.name : string.Empty;
		CharaTexManager tex = InterfaceManager.Get().GetCharaTexManager();
		if (tex != null) _texFace.mainTexture = tex.GetFaceTexture(chara._param.cid);
		UpdateHP();
		if (!IsPanelIn()) {
			gameObject.SetActive(true);
			_tweener.Play(true);
		}
	}

	public CharaBehavior GetCurrentChara()
	{
		return _currentChara;
	}

	// The change from now to next: the new one slides in from the side the finger went to.
	public void setChangeAnimation(CharaBehavior now, CharaBehavior next, eAnimDir dir)
	{
		Vector3 d = dir == eAnimDir.kDIR_RIGHT ? Vector3.left : dir == eAnimDir.kDIR_LEFT ? Vector3.right
			: dir == eAnimDir.kDIR_UP ? Vector3.down : dir == eAnimDir.kDIR_DOWN ? Vector3.up : Vector3.zero;
		_changeFrom = d * CHANGE_DIST;
		_changeTime = next != null && next != now ? CHANGE_TIME : 0f;
		_nullContent.transform.localPosition = _changeTime > 0f ? _changeFrom : Vector3.zero;
	}

	public void EnableFlick(bool enable)
	{
		_flickCollider.enabled = enable;
	}

	void Update()
	{
		if (_changeTime > 0f) {
			_changeTime = Mathf.Max(0f, _changeTime - Time.unscaledDeltaTime);
			_nullContent.transform.localPosition = _changeFrom * (_changeTime / CHANGE_TIME);
		}
		if (_currentChara != null) UpdateHP();
	}

	void UpdateHP()
	{
		_txtHP.text = string.Format("HP {0}/{1}", Mathf.Max(0, (int)_currentChara._param.hp), (int)_currentChara._param.hpMax);
	}

	// The skill button: the shown member casts its skill when it can and the mana is there.
	public void OnSkillButton()
	{
		InterfaceManager im = InterfaceManager.Get();
		CharaBehavior chara = _currentChara;
		if (chara == null || !im.IsEnableInputSPButton() || !chara.IsAlive()) return;
		if (chara._charaStatus.isSilent() || chara._charaStatus.isSteelGuard() || chara.GetState() == eCharaState.Skill || chara.isSkillAction) return;
		if (!im.GetManaGagePanel().UseMana(Constants.GetJobMana(chara._param.jobType), chara._param.skillCost)) {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		PlayerManager.Get().ExecSkill(chara);
	}

	// The range button: the shown member's skill range on the field.
	public void OnRangeButton()
	{
		InterfaceManager im = InterfaceManager.Get();
		if (im.IsEnableInputSPButton()) im._dragMarker.DispSkillRange();
	}

	public bool IsPanelIn()
	{
		return gameObject.activeSelf && _tweener.direction == AnimationOrTween.Direction.Forward;
	}

	public void DismissPanel()
	{
		if (IsPanelIn()) _tweener.Play(false);
	}

	void TweenEnd()
	{
		if (_tweener.direction != AnimationOrTween.Direction.Forward) gameObject.SetActive(false);
	}
}
