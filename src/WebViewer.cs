using UnityEngine;

// The game's web view for the gacha pages: a WebViewObject kept across scenes. A page's link "unity:Name?query" reaches the screen
// that owns the view as the message Name(query); _finishLoad tells that the page has loaded. SetVisibility and Reload go to the
// WebViewObject on the same object.
public class WebViewer : MonoBehaviour
{
	public bool _finishLoad;

	static WebViewer _instance;
	GameObject _target;

	// The kept view, its links handed to target and shown or hidden; null when there is none.
	public static GameObject FindWebViewInstance(GameObject target, bool visible)
	{
		if (_instance == null) return null;
		_instance._target = target;
		_instance.GetComponent<WebViewObject>().SetVisibility(visible);
		return _instance.gameObject;
	}

	// A new shown view over rect (screen pixels from the top left) that loads url; its links go to target.
	public static GameObject CreateWebViewInstance(Rect rect, string url, GameObject target)
	{
		GameObject go = new GameObject("WebViewObject");
		WebViewer viewer = go.AddComponent<WebViewer>();
		viewer._target = target;
		WebViewObject view = go.AddComponent<WebViewObject>();
		view.Init(viewer.OnLink, false, "", msg => Debug.LogWarning("WebViewer: " + msg), url2 => viewer._finishLoad = true);
		view.SetMargins((int)rect.x, (int)rect.y, Screen.width - (int)(rect.x + rect.width), Screen.height - (int)(rect.y + rect.height));
		view.SetVisibility(true);
		if (!string.IsNullOrEmpty(url)) view.LoadURL(url);
		_instance = viewer;
		return go;
	}

	void OnLink(string msg)
	{
		int q = msg.IndexOf('?');
		if (_target != null) _target.SendMessage(q < 0 ? msg : msg.Substring(0, q), q < 0 ? "" : msg.Substring(q + 1), SendMessageOptions.DontRequireReceiver);
	}

	void OnDestroy()
	{
		if (_instance == this) _instance = null;
	}
}
