// Stand-in for UnityEngine's Screen, Input and SystemInfo: a fixed 960x640 screen and no device input (the host sends touches itself).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;
		public static float dpi => 160f;
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

	public static class Input
	{
		public static int touchCount => 0;
		public static bool multiTouchEnabled { get; set; } = true;
		public static Vector3 mousePosition => Vector3.zero;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static float GetAxis(string axisName) => 0f;
	}

	public static class SystemInfo
	{
		public static string deviceModel => "Stand-in Device";
	}
}
