using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

// =============================================================================
// Server connection: each call is a coroutine that sends one request over WWW and
// hands the parsed reply (a Dictionary) to its callback. Calls after login carry
// the session id as the query parameter "sid".
// =============================================================================
public class ServerProvider : MonoBehaviour
{
	const int NormalRetry = 3;		// tries for ErrorRetry.Normal
	const float RetryWait = 1.0f;	// seconds between tries

	string _sid;					// null: not signed in, or the server ended the session
	int _nextHandle = 1;
	Dictionary<int, DownloadInfo> _downloads = new Dictionary<int, DownloadInfo>();

	// "http://host:port" from server.ini, or DataManager.serverURL when one is set.
	public string ServerHost
	{
		get
		{
			string host = string.IsNullOrEmpty(DataManager.serverURL) ? DataManager.fileConfig.Get("host") : DataManager.serverURL;
			return host.TrimEnd('/');
		}
	}

	string makeURL(string api)
	{
		string url = ServerHost + api;
		if (_sid != null)
		{
			url += (api.Contains("?") ? "&" : "?") + "sid=" + Uri.EscapeDataString(_sid);
		}
		return url;
	}

	// The reply a caller gets when the server can't be reached.
	static Dictionary<string, object> errorReply()
	{
		return new Dictionary<string, object> { { "res", (int)DP_RESULT.ERR_NETWORK } };
	}

	// Sends api (GET, or POST with form) and retries by mode: Infinite until it works, Normal a few times, Never once.
	// cb gets the reply and its raw text (null on failure).
	IEnumerator request(string api, WWWForm form, ErrorRetry retry, Action<Dictionary<string, object>, string> cb)
	{
		for (int tries = 1; ; tries++)
		{
			WWW www = form == null ? new WWW(makeURL(api)) : new WWW(makeURL(api), form);
			yield return www;
			Dictionary<string, object> reply = null;
			if (string.IsNullOrEmpty(www.error))
			{
				reply = Json.Deserialize(www.text) as Dictionary<string, object>;
			}
			if (reply != null)
			{
				if (reply.ContainsKey("res") && int.Parse(reply["res"].ToString()) == (int)DP_RESULT.ERR_SESSION)
				{
					_sid = null;
				}
				cb(reply, www.text);
				yield break;
			}
			Debug.LogWarning("[ServerProvider] " + api + ": " + (www.error ?? "bad reply"));
			if (retry == ErrorRetry.Never || (retry == ErrorRetry.Normal && tries >= NormalRetry))
			{
				cb(errorReply(), null);
				yield break;
			}
			yield return new WaitForSeconds(RetryWait);
		}
	}

	public IEnumerator callAPI(string api, Action<object> cb, WWWForm form, ErrorRetry retry)
	{
		return request(api, form, retry, (reply, text) => cb(reply));
	}

	// One try; a failure reaches the callback as a network error reply.
	public IEnumerator callAPIErrorIgnore(string api, Action<object> cb)
	{
		return request(api, null, ErrorRetry.Never, (reply, text) => cb(reply));
	}

	// ---------------------------------------------------------------- login
	public IEnumerator login(Action<object> cb, bool processError)
	{
		_sid = null;
		string api = "/login?uuid=" + Uri.EscapeDataString(DataManager.GetUUID() ?? string.Empty);
		return request(api, null, processError ? ErrorRetry.Infinite : ErrorRetry.Never, (reply, text) => cb(reply));
	}

	// Takes the session from a login reply: sid, uid, server time, and the records in its body.
	public DP_RESULT checkLogin(object data)
	{
		Dictionary<string, object> reply = data as Dictionary<string, object>;
		if (reply == null || !reply.ContainsKey("res"))
		{
			return DP_RESULT.ERR_UNKNOWN;
		}
		DP_RESULT ret = (DP_RESULT)int.Parse(reply["res"].ToString());
		if (ret != DP_RESULT.OK)
		{
			return ret;
		}
		if (!reply.ContainsKey("sid") || !reply.ContainsKey("uid"))
		{
			return DP_RESULT.ERR_DATA_MISMATCH;
		}
		_sid = reply["sid"].ToString();
		DataManager.session.uid = int.Parse(reply["uid"].ToString());
		if (reply.ContainsKey("time"))
		{
			DataManager.setServerTime(int.Parse(reply["time"].ToString()));
		}
		DataManager.accessor.dispatchServerData(reply);
		return ret;
	}

	public bool isNeedRelogin()
	{
		return _sid == null;
	}

	public IEnumerator checkDayProceed(Action<object> cb)
	{
		return callAPI("/user/day_proceed", cb, null, ErrorRetry.Normal);
	}

	// ---------------------------------------------------------------- master data and files
	public IEnumerator masterDataGet(Action<object> cb, string name, uint version)
	{
		return callAPI("/master?name=" + name + "&ver=" + version, cb, null, ErrorRetry.Infinite);
	}

	// cb gets the file list and a hash of its text.
	public IEnumerator getDeliverList(Action<object, string> cb, ErrorRetry retry)
	{
		return request("/data/files", null, retry, (reply, text) => cb(reply, text == null ? string.Empty : hashText(text)));
	}

	static string hashText(string text)
	{
		byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
		return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
	}

	public IEnumerator getTutorialFiles(Action<object> cb)
	{
		return callAPI("/data/tutorial_files", cb, null, ErrorRetry.Infinite);
	}

	public int requestDownloadBundle(DeliverFileInfo info)
	{
		int handle = _nextHandle++;
		DownloadInfo dl = new DownloadInfo();
		dl.info = info;
		_downloads[handle] = dl;
		return handle;
	}

	public DownloadInfo getDownloadInfo(int handle)
	{
		DownloadInfo dl;
		return _downloads.TryGetValue(handle, out dl) ? dl : null;
	}

	public void releaseDownload2(int handle)
	{
		_downloads.Remove(handle);
	}

	// Downloads the file of a handle into the local data folder.
	public IEnumerator downloadFile2(Action<DP_RESULT> cb, int handle)
	{
		DownloadInfo dl = getDownloadInfo(handle);
		if (dl == null)
		{
			cb(DP_RESULT.ERR_NOT_FOUND);
			yield break;
		}
		WWW www = new WWW(makeURL(fileAPI(dl.info)));
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			cb(DP_RESULT.ERR_NETWORK);
			yield break;
		}
		DataManager.file.saveFile(dl.info, www.bytes);
		cb(DP_RESULT.OK);
	}

	// Downloads one file and hands the finished handle to cb.
	public IEnumerator downloadFile(Action<WebClient> cb, DeliverFileInfo info)
	{
		WWW www = new WWW(makeURL(fileAPI(info)));
		yield return www;
		bool ok = string.IsNullOrEmpty(www.error);
		cb(new WebClient(info, ok ? null : www.error, ok ? www.bytes : null));
	}

	static string fileAPI(DeliverFileInfo info)
	{
		return "/data/file?path=" + Uri.EscapeDataString(info.path);
	}

	// ---------------------------------------------------------------- shop and account
	public IEnumerator checkStoneItem(Action<object> cb)
	{
		return callAPI("/shop/stone?os=android", cb, null, ErrorRetry.Normal);
	}

	public IEnumerator stonePurchase(Action<object> cb, bool isAndroid, string transactionID, string receipt, string signature)
	{
		WWWForm form = new WWWForm();
		form.AddField("os", isAndroid ? "android" : "ios");
		form.AddField("tid", transactionID ?? string.Empty);
		form.AddField("receipt", receipt ?? string.Empty);
		form.AddField("signature", signature ?? string.Empty);
		return callAPI("/shop/stone_purchase", cb, form, ErrorRetry.Infinite);
	}

	public IEnumerator transPassword(Action<object> cb, string passwd)
	{
		WWWForm form = new WWWForm();
		form.AddField("pass", passwd ?? string.Empty);
		return callAPI("/user/set_password", cb, form, ErrorRetry.Normal);
	}

	// Moves the account to this device; the old session ends, so the next step is a new login.
	public IEnumerator transAccount(Action<object> cb, string transferID, string passwd)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", transferID ?? string.Empty);
		form.AddField("pass", passwd ?? string.Empty);
		form.AddField("uuid", DataManager.GetUUID() ?? string.Empty);
		return request("/user/transfer", form, ErrorRetry.Normal, (reply, text) =>
		{
			if (reply.ContainsKey("res") && int.Parse(reply["res"].ToString()) == (int)DP_RESULT.OK)
			{
				_sid = null;
			}
			cb(reply);
		});
	}

	// ---------------------------------------------------------------- other
	public IEnumerator worldAreaInfo(Action<object> cb)
	{
		return callAPI("/world/area_info", cb, null, ErrorRetry.Normal);
	}

	public IEnumerator CheckADStatus(Action<object> cb)
	{
		return callAPI("/ad/status", cb, null, ErrorRetry.Never);
	}
}
