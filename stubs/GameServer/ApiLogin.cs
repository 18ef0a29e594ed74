// Stand-in for the game server's login API: /login gives the session id ("sid") that every later request carries.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public partial class Server
	{
		void AddLogin()
		{
			Add("/login", Login, true);
			Add("/user/day_proceed", r => Reply(Codes.OK, TmpData(Codes.OVERRIDE)));
		}

		// /login?uuid=: the session, the user id, the server time and GAME_DATA (settings and master versions).
		object Login(Request req)
		{
			if (string.IsNullOrEmpty(req.Get("uuid"))) return Reply(Codes.ERR_NOT_FOUND);
			Session = Guid.NewGuid().ToString("N");
			var r = Reply(Codes.OK, Record(Codes.GAME_DATA, Codes.REPLACE, Master.Game));
			r["sid"] = Session;
			r["uid"] = User.Uid;
			r["time"] = Now;
			return r;
		}
	}
}
