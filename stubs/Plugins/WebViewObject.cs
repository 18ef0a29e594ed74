// Stand-in for the web view plugin (WebViewObject): loads pages over HTTP, keeps the HTML and its links; no drawing, no scripts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	// Links whose href starts with this hand the rest to the Init callback, as the plugin does for "unity:" URLs.
	public const string CallbackScheme = "unity:";

	public static WebViewObject Current;	// the last one that loaded a page

	static readonly HttpClient Http = new HttpClient();
	static readonly Regex LinkRx = new Regex("<a\\s[^>]*?href\\s*=\\s*[\"']([^\"']*)[\"'][^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
	static readonly Regex TagRx = new Regex("<[^>]*>");

	Action<string> _cb, _err, _ld;
	Task<string> _loading;
	string _loadingUrl;
	bool _visible;
	List<(string text, string href)> _links = new List<(string text, string href)>();

	public string Url { get; private set; }
	public string Html { get; private set; }
	public int MarginLeft, MarginTop, MarginRight, MarginBottom;
	public IEnumerable<(string text, string href)> Links => _links;

	public void Init(Action<string> cb = null, bool transparent = false, string ua = "", Action<string> err = null, Action<string> ld = null)
	{
		_cb = cb;
		_err = err;
		_ld = ld;
	}

	public void LoadURL(string url)
	{
		_loadingUrl = url;
		_loading = Task.Run(async () => {
			using (var res = await Http.GetAsync(url)) {
				res.EnsureSuccessStatusCode();
				return await res.Content.ReadAsStringAsync();
			}
		});
	}

	public void Reload()
	{
		if (Url != null) LoadURL(Url);
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		MarginLeft = left; MarginTop = top; MarginRight = right; MarginBottom = bottom;
	}

	public void SetVisibility(bool v)
	{
		_visible = v;
	}

	public bool GetVisibility()
	{
		return _visible;
	}

	// A loaded page is taken on the engine's thread.
	void Update()
	{
		if (_loading == null || !_loading.IsCompleted) return;
		var task = _loading;
		string url = _loadingUrl;
		_loading = null;
		if (task.IsFaulted || task.IsCanceled) {
			string msg = task.Exception != null ? task.Exception.GetBaseException().Message : "canceled";
			Debug.Log("WebViewObject: load failed " + url + ": " + msg);
			_err?.Invoke(msg);
			return;
		}
		Url = url;
		Html = task.Result;
		_links.Clear();
		foreach (Match m in LinkRx.Matches(Html))
			_links.Add((WebUtility.HtmlDecode(TagRx.Replace(m.Groups[2].Value, "")).Trim(), WebUtility.HtmlDecode(m.Groups[1].Value)));
		Current = this;
		_ld?.Invoke(url);
	}

	void OnDestroy()
	{
		if (Current == this) Current = null;
	}

	// Follows a link of the shown page by its text or href: a callback link goes to the Init callback, an http(s) link loads.
	public bool Follow(string textOrHref)
	{
		if (!_visible || Html == null) return false;
		int i = _links.FindIndex(l => l.text == textOrHref);
		if (i < 0) i = _links.FindIndex(l => l.href == textOrHref);
		if (i < 0) return false;
		string href = _links[i].href;
		if (href.StartsWith(CallbackScheme, StringComparison.OrdinalIgnoreCase)) {
			_cb?.Invoke(href.Substring(CallbackScheme.Length));
			return true;
		}
		var target = new Uri(new Uri(Url), href);
		if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps) return false;
		LoadURL(target.AbsoluteUri);
		return true;
	}
}
