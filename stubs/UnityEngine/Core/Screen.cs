// Stand-in for UnityEngine's Screen, Input and SystemInfo: a fixed 960x640 screen and no device input (the host sends touches itself).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;
	}

	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => false;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in Device";
	}
}
