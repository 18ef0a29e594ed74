// Stand-in for UnityEngine's WWW and WWWForm: real HTTP through HttpClient, completed on a pool thread and read by scripts when isDone.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient _http = new HttpClient(new HttpClientHandler { UseCookies = false });
		internal static int _pending;
		readonly CancellationTokenSource _cts = new CancellationTokenSource();
		volatile bool _done;
		string _error, _text;
		byte[] _bytes = Array.Empty<byte>();
		Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref _pending);
			_ = Run(postData, headers);
		}

		async Task Run(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				using var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var kv in headers)
						if (!req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && req.Content != null)
						{
							req.Content.Headers.Remove(kv.Key);
							req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
						}
				using var res = await _http.SendAsync(req, _cts.Token).ConfigureAwait(false);
				_bytes = await res.Content.ReadAsByteArrayAsync(_cts.Token).ConfigureAwait(false);
				var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) { ["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase };
				foreach (var kv in res.Headers) h[kv.Key] = string.Join(", ", kv.Value);
				foreach (var kv in res.Content.Headers) h[kv.Key] = string.Join(", ", kv.Value);
				_headers = h;
				if (!res.IsSuccessStatusCode) _error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { _error = e.Message; }
			finally { _done = true; Interlocked.Decrement(ref _pending); }
		}

		public string url { get; }
		public bool isDone => _done;
		public string error => _done ? _error : null;
		public byte[] bytes => _done ? _bytes : Array.Empty<byte>();
		public string text => !_done ? "" : _text ??= Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF');
		public void Dispose() => _cts.Cancel();
		public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
	}

	public class WWWForm
	{
		sealed class Field { internal string name, value, fileName, mimeType; internal byte[] data; }
		readonly List<Field> _fields = new List<Field>();
		readonly string _boundary = "StandInBoundary" + Guid.NewGuid().ToString("N");
		bool _multipart;

		public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
		public void AddField(string fieldName, string value, Encoding e) => _fields.Add(new Field { name = fieldName, value = value ?? "", data = e.GetBytes(value ?? "") });
		public Dictionary<string, string> headers => new Dictionary<string, string>
		{
			["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded",
		};
		public byte[] data
		{
			get
			{
				if (!_multipart)
				{
					var parts = new List<string>();
					// Each value is escaped again as UTF-8 through EscapeURL, so the Encoding
					// passed to AddField has no effect on url-encoded forms, whereas Unity escapes
					// the bytes made with that encoding.
					foreach (var f in _fields) parts.Add(WWW.EscapeURL(f.name) + "=" + WWW.EscapeURL(f.value));
					return Encoding.UTF8.GetBytes(string.Join("&", parts));
				}
				var ms = new System.IO.MemoryStream();
				void W(string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (var f in _fields)
				{
					W("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : ""));
					W("\r\nContent-Type: " + (f.mimeType ?? "text/plain; charset=utf-8") + "\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					W("\r\n");
				}
				W("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
