using UnityEngine;

// The battle's panel of the chosen character, sliding in over the field (the part that doesn't need the battle's
// characters: its state and its way out). A finished backward slide hides it.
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

	public UITweener _tweener;

	void Awake()
	{
		_tweener.eventReceiver = gameObject;
		_tweener.callWhenFinished = "TweenEnd";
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
