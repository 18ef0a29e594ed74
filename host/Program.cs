// The short example that does the Unity player's part: it registers the scenes, loads the first one,
// runs the frame loop, turns typed commands into touches, prints the screen as text and, on quit, leaves as the player does.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--documents") EngineDriver.DocumentsPath = Path.GetFullPath(args[i + 1]);
		Scenes.Register();
		EngineDriver.LoadScene(Scenes.First);
		EngineDriver.Step(1);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line == "quit") break;
			Console.WriteLine(Commands.Run(line));
		}
		EngineDriver.Quit();
		return 0;
	}
}
