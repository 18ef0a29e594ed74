using System;
using UnityEngine;

// The common dialog (prefab "2D/Prefab/Common/Panel_Common"): a title, a message and OK / Cancel buttons.
// A tap answers the callback (true: OK), or sends the target the tapped button's text; the caller dismisses it.
public class PanelCommonDialog : MonoBehaviour
{
	public enum TitleType
	{
		None,		// no title
		Texture,	// title is the name of a caption sprite
		TextOnly,	// title text alone
		CommonBase,	// title text on the common title frame
	}

	const float TweenTime = 0.15f;
	const float ButtonX = 120f;

	public UILabel _title;
	public UISprite _titleTex;
	public UISprite _titleBase;
	public UILabel _message;
	public UIButton _btnOK;
	public UIButton _btnCancel;

	UILabel _txtOK, _txtCancel;
	Action<bool> _callback;
	GameObject _target;
	string _funcName;
	bool _closing, _destroy;

	void Awake()
	{
		_txtOK = SetupButton(_btnOK, "Btn_OK", OnClickOK);
		_txtCancel = SetupButton(_btnCancel, "Btn_Cancel", OnClickCancel);
	}

	// Names the button as the prefab does, gives it a collider and a tap handler; returns its label.
	static UILabel SetupButton(UIButton btn, string name, UIEventListener.VoidDelegate onClick)
	{
		btn.name = name;
		if (btn.GetComponents<Collider>().Length == 0) NGUITools.AddWidgetCollider(btn.gameObject);
		UIEventListener.Get(btn.gameObject).onClick += onClick;
		return btn.GetComponentInChildren<UILabel>(true);
	}

	public void SetCommonDialog(Action<bool> callback, TitleType type, string title, string message, bool useOK, bool useCancel)
	{
		_callback = callback;
		_target = null;
		_funcName = null;
		Open(type, title, message, useOK, useCancel);
	}

	// The target gets funcName with the text of the tapped button.
	public void SetCommonDialog(GameObject target, string funcName, TitleType type, string title, string message, bool useOK, bool useCancel)
	{
		_callback = null;
		_target = target;
		_funcName = funcName;
		Open(type, title, message, useOK, useCancel);
	}

	public void SetOKButtonTxt(string text) { _txtOK.text = text; }

	public void SetCancelButtonTxt(string text) { _txtCancel.text = text; }

	// multiLine false keeps the label on one line (the pause dialog's give-up button).
	public void SetCancelButtonTxt(string text, bool multiLine) { _txtCancel.text = text; _txtCancel.multiLine = multiLine; }

	// Closes with a short shrink; then destroys the dialog, or hides it for another SetCommonDialog.
	public void Dismiss(bool destroy = false)
	{
		_closing = true;
		_destroy |= destroy;
		Shrink(gameObject, _destroy);
	}

	// The close of this dialog and the web one: a short shrink, then go is destroyed or hidden (at once when not shown).
	internal static void Shrink(GameObject go, bool destroy)
	{
		if (!go.activeInHierarchy)
		{
			if (destroy) Destroy(go);
			return;
		}
		TweenScale.Begin(go, TweenTime, Vector3.one * 0.01f).onFinished = t => {
			if (destroy) Destroy(go);
			else go.SetActive(false);
		};
	}

	void Open(TitleType type, string title, string message, bool useOK, bool useCancel)
	{
		_closing = _destroy = false;
		gameObject.SetActive(true);

		bool text = type == TitleType.TextOnly || type == TitleType.CommonBase;
		_title.gameObject.SetActive(text);
		_title.text = text ? title : string.Empty;
		_titleBase.gameObject.SetActive(type == TitleType.CommonBase);
		_titleTex.gameObject.SetActive(type == TitleType.Texture);
		if (type == TitleType.Texture) _titleTex.spriteName = title;
		_message.text = message;

		// One button sits in the middle, two side by side (Cancel on the left).
		_btnOK.gameObject.SetActive(useOK);
		_btnCancel.gameObject.SetActive(useCancel);
		_btnOK.transform.localPosition = new Vector3(useCancel ? ButtonX : 0f, _btnOK.transform.localPosition.y, 0f);
		_btnCancel.transform.localPosition = new Vector3(useOK ? -ButtonX : 0f, _btnCancel.transform.localPosition.y, 0f);

		transform.localScale = Vector3.one * 0.8f;
		TweenScale.Begin(gameObject, TweenTime, Vector3.one);
	}

	void OnClickOK(GameObject go) { Answer(true, _txtOK); }

	void OnClickCancel(GameObject go) { Answer(false, _txtCancel); }

	void Answer(bool ok, UILabel label)
	{
		if (_closing) return;
		if (_callback != null) _callback(ok);
		else if (_target != null) _target.SendMessage(_funcName, label.text, SendMessageOptions.DontRequireReceiver);
	}
}
