// Stand-in for UnityEngine's Debug and Gizmos: log lines go to the console; nothing is drawn.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => true;
		static void Write(string kind, object message) { if (EngineDriver.LogToConsole) Console.Out.WriteLine(kind + ": " + (message ?? "Null")); }
		public static void Log(object message) => Write("Log", message);
		public static void Log(object message, Object context) => Write("Log", message);
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogWarning(object message, Object context) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogError(object message, Object context) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Exception", exception);
		public static void LogException(Exception exception, Object context) => Write("Exception", exception);
		public static void Assert(bool condition) { if (!condition) Write("Error", "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Error", "Assertion failed: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
