// Stand-in for the game server's casino pages: the time-attack info page (web/time_attack) that the casino header opens,
// listing each time-attack quest of the master data with the play times that reach the gold and silver roulettes.
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace GameServer
{
	public partial class Server
	{
		void AddCasino()
		{
			Add("/web/time_attack", TimeAttackPage, true);	// the web view loads pages without the session
		}

		object TimeAttackPage(Request req)
		{
			var sb = new StringBuilder();
			foreach (Dictionary<string, object> d in (List<object>)Master.Tables["questdigest"]["questdigest"])
				if (d.TryGetValue("casino_reward", out var c) && c is Dictionary<string, object> cr)
					sb.Append("<p>" + WebUtility.HtmlEncode((string)d["name"]) + ": gold within " + UserState.Int(cr["gold_time"]) / 100 + " s, silver within "
						+ UserState.Int(cr["silver_time"]) / 100 + " s</p>");
			return Page("Time attack", sb.ToString());
		}
	}
}
