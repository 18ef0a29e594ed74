// Stand-in for NGUI 2.x's UIButton (with UIButtonColor's part): tints its target on press, and isEnabled switches its collider and disabled colour.
using System;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	// The object tinted (this one when none is set).
	[NonSerialized] public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	Color mColor = Color.white;
	bool mStarted, mEnabled = true;

	// The colour of the enabled button at rest (the target widget's colour when it starts).
	public Color defaultColor { get { if (!mStarted) Init(); return mColor; } set { if (!mStarted) Init(); mColor = value; } }

	// Whether taps reach the button: its collider's enabled flag (a button without a collider keeps the flag itself).
	public bool isEnabled
	{
		get { Collider col = NGUITools.Get<Collider>(gameObject); return col != null ? col.enabled : mEnabled; }
		set
		{
			bool was = isEnabled;
			mEnabled = value;
			Collider col = NGUITools.Get<Collider>(gameObject);
			if (col != null) col.enabled = value;
			if (was != value) UpdateColor(value, false);
		}
	}

	void Awake() { if (tweenTarget == null) tweenTarget = gameObject; }
	void Start() { if (!mStarted) Init(); }

	void Init()
	{
		mStarted = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = NGUITools.Get<UIWidget>(tweenTarget);
		if (w != null) mColor = w.color;
	}

	void OnEnable() { if (!isEnabled) UpdateColor(false, true); }

	void OnDisable()
	{
		if (!mStarted || tweenTarget == null) return;
		TweenColor tc = NGUITools.Get<TweenColor>(tweenTarget);
		if (tc != null) { tc.color = mColor; tc.enabled = false; }
	}

	void OnPress(bool isPressed)
	{
		if (!enabled || !isEnabled) return;
		if (!mStarted) Init();
		TweenColor.Begin(tweenTarget, duration, isPressed ? pressed : (UICamera.IsHighlighted(gameObject) ? hover : mColor));
	}

	// Tints the target to the default or the disabled colour, at once when immediate.
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (!mStarted) Init();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? mColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate) { tc.color = c; tc.enabled = false; }
	}
}
