using System;
using UnityEngine;

// The in-app web view (prefab "2D/Prefab/Common/Panel_Web"): a header, the page of a URL in the web view plugin,
// and a close button that answers the callback; the caller dismisses it.
public class PanelWebDialog : MonoBehaviour
{
	const float TweenTime = 0.15f;

	public UILabel _header;
	public UIButton _btnClose;

	WebViewObject _webView;
	Action<bool> _callback;
	bool _closing, _destroy;

	void Awake()
	{
		UIEventListener.Get(_btnClose.gameObject).onClick += OnClickClose;
	}

	public void SetWebViewDialog(Action<bool> callback, string header, string url)
	{
		_callback = callback;
		_closing = _destroy = false;
		gameObject.SetActive(true);
		_header.text = header;
		if (_webView == null)
		{
			_webView = gameObject.AddComponent<WebViewObject>();
			_webView.Init();
		}
		Debug.Log("[Web] " + url);
		_webView.LoadURL(url);
		_webView.SetVisibility(true);
		transform.localScale = Vector3.one * 0.8f;
		TweenScale.Begin(gameObject, TweenTime, Vector3.one);
	}

	// Hides the page, closes with a short shrink, then destroys the dialog or hides it.
	public void Dismiss(bool destroy = false)
	{
		_closing = true;
		_destroy |= destroy;
		if (_webView != null) _webView.SetVisibility(false);
		PanelCommonDialog.Shrink(gameObject, _destroy);
	}

	void OnClickClose(GameObject go)
	{
		if (_closing) return;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		if (_callback != null) _callback(true);
		else Dismiss(true);
	}
}
