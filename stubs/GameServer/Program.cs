// Stand-in for the game server's entry: `GameServer --port PORT` serves until killed.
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
			var server = new Server();
			server.Start(port);
			Console.WriteLine("GameServer listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
