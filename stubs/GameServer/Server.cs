// Stand-in for the game server: an HttpListener on 127.0.0.1 that answers each API path from a master set and one user's state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public partial class Server
	{
		// A handler gives a reply dictionary (sent as JSON), a string (sent as HTML) or bytes (a file).
		public delegate object Handler(Request req);

		public readonly Dictionary<string, Handler> Handlers = new Dictionary<string, Handler>();
		public readonly HashSet<string> Open = new HashSet<string>();	// paths that need no session
		public readonly MasterData Master;
		public UserState User;
		public string Session;
		public int Port;
		HttpListener _listener;
		readonly object _lock = new object();

		public Server(string dataDir = null, bool newUser = false)
		{
			dataDir ??= Path.Combine(AppContext.BaseDirectory, "data");
			Master = new MasterData(dataDir);
			User = UserState.Load(Path.Combine(dataDir, "user.json"), newUser);
			AddLogin();
			AddMaster();
			AddUser();
			AddQuest();
			AddRaid();
			AddMission();
			AddCard();
			AddGacha();
			AddItem();
			AddShop(dataDir);
			AddFriend(dataDir);
			AddPresent(dataDir);
			AddProfile(dataDir);
			AddAccount();
			AddMisc(dataDir);
			AddCasino();
		}

		public void Add(string path, Handler h, bool open = false) { Handlers[path] = h; if (open) Open.Add(path); }

		public string Url => "http://127.0.0.1:" + Port + "/";

		public void Start(int port)
		{
			Port = port;
			_listener = new HttpListener();
			_listener.Prefixes.Add(Url);
			_listener.Start();
			Task.Run(Loop);
		}

		public void Stop() { var l = _listener; _listener = null; l?.Close(); }

		async Task Loop()
		{
			var l = _listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try { ctx = await l.GetContextAsync(); } catch { break; }
				_ = Task.Run(() => Serve(ctx));
			}
		}

		void Serve(HttpListenerContext ctx)
		{
			var req = new Request { Path = ctx.Request.Url.AbsolutePath.TrimEnd('/') };
			if (req.Path == "") req.Path = "/";
			Request.ParsePairs(ctx.Request.Url.Query, (k, v) => { if (!req.Query.TryGetValue(k, out var l)) req.Query[k] = l = new List<string>(); l.Add(v); });
			if (ctx.Request.HasEntityBody)
			{
				using var rd = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
				// a WWWForm is urlencoded; a key sent again (a list: m0=1&m0=2) keeps each value, comma-joined
				Request.ParsePairs(rd.ReadToEnd(), (k, v) => req.Form[k] = req.Form.TryGetValue(k, out var o) ? o + "," + v : v);
			}
			int status = 200;
			byte[] body;
			lock (_lock)	// the reply is written while the state it shows can't change
			{
				object reply;
				try { reply = Dispatch(req); }
				catch (Exception e) { Console.Error.WriteLine("GameServer: " + req.Path + ": " + e); reply = Reply(Codes.ERR_UNKNOWN); }
				if (reply == null) { status = 404; reply = Reply(Codes.ERR_UNKNOWN); Console.Error.WriteLine("GameServer: nothing at " + req.Path); }
				if (reply is byte[] b) { body = b; ctx.Response.ContentType = "application/octet-stream"; }
				else if (reply is string s) { body = Encoding.UTF8.GetBytes(s); ctx.Response.ContentType = "text/html; charset=utf-8"; }
				else { body = Encoding.UTF8.GetBytes(Json.Serialize(reply)); ctx.Response.ContentType = "application/json"; }
			}
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentLength64 = body.Length;
				ctx.Response.OutputStream.Write(body, 0, body.Length);
				ctx.Response.Close();
			}
			catch (Exception) { }
		}

		// Finds the handler; every path outside Open needs the session id that login gave ("sid").
		public object Dispatch(Request req)
		{
			if (!Handlers.TryGetValue(req.Path, out var h)) return null;
			if (!Open.Contains(req.Path) && (Session == null || req.Get("sid") != Session)) return Reply(Codes.ERR_SESSION);
			return h(req);
		}

		// {"res":code,"body":[records...]}
		public static Dictionary<string, object> Reply(int res, params object[] records)
		{
			var d = new Dictionary<string, object> { ["res"] = res };
			if (records.Length > 0) d["body"] = new List<object>(records);
			return d;
		}

		public static Dictionary<string, object> Record(int type, int proc, object data) =>
			new Dictionary<string, object> { ["type"] = type, ["proc"] = proc, ["data"] = data };

		// A free loopback port for Start (tests).
		public static int FreePort()
		{
			var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
