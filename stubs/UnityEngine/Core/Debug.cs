// Stand-in for UnityEngine's Debug and Gizmos: log lines go to the console; nothing is drawn.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string kind, object message) { if (EngineDriver.LogToConsole) Console.Out.WriteLine(kind + ": " + (message ?? "Null")); }
		public static void Log(object message) => Write("Log", message);
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Exception", exception);
	}

	public static class Gizmos
	{
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
