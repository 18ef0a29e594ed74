// Stand-in for UnityEngine's Application: level loading through EngineDriver's scene table, URLs (logged) and the documents path.
namespace UnityEngine
{
	public static class Application
	{
		public static void LoadLevel(string name) => EngineDriver.QueueLoad(name, false, null);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { var op = new AsyncOperation(); EngineDriver.QueueLoad(name, true, op); return op; }
		public static string loadedLevelName => EngineDriver.CurrentScene ?? "";

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static string persistentDataPath => EngineDriver.DocumentsPath;
	}
}
