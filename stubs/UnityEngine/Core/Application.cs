// Stand-in for UnityEngine's Application: level loading through EngineDriver's scene table, paths, platform.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static void LoadLevel(string name) => EngineDriver.QueueLoad(name, false, null);
		public static void LoadLevel(int index) => LoadLevel(EngineDriver.SceneName(index));
		public static void LoadLevelAdditive(string name) => EngineDriver.QueueLoad(name, true, null);
		public static void LoadLevelAdditive(int index) => LoadLevelAdditive(EngineDriver.SceneName(index));
		public static AsyncOperation LoadLevelAsync(string name) => Queue(name, false);
		public static AsyncOperation LoadLevelAsync(int index) => Queue(EngineDriver.SceneName(index), false);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => Queue(name, true);
		public static AsyncOperation LoadLevelAdditiveAsync(int index) => Queue(EngineDriver.SceneName(index), true);
		static AsyncOperation Queue(string name, bool additive) { var op = new AsyncOperation(); EngineDriver.QueueLoad(name, additive, op); return op; }
		public static string loadedLevelName => EngineDriver.CurrentScene ?? "";
		public static int loadedLevel => EngineDriver.SceneIndex(EngineDriver.CurrentScene);
		public static bool isLoadingLevel => EngineDriver.IsLoading;

		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static string persistentDataPath => EngineDriver.DocumentsPath;
		public static string temporaryCachePath => EngineDriver.DocumentsPath;
		public static string dataPath => EngineDriver.DocumentsPath;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static void Quit() => Debug.Log("Application.Quit");
	}
}
