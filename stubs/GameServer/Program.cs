// Stand-in for the game server's entry: `GameServer --port PORT [--new-user]` serves until killed; --new-user starts
// with a user who has not played the tutorial (data/user.json "new_user").
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			int port = 8080;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
			}
			var server = new Server(newUser: Array.IndexOf(args, "--new-user") >= 0);
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
