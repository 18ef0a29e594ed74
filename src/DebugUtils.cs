using UnityEngine;

// Debug checks and logs of the game, written through Debug.
public static class DebugUtils
{
	public static void Assert(bool condition, string message) { if (!condition) Debug.LogError("Assert: " + message); }
	public static void LogError(string message) { Debug.LogError(message); }
}
