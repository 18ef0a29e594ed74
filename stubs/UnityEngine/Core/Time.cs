// Stand-in for UnityEngine's Time: game time advanced by EngineDriver, one FrameTime per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double _time, _fixedTime, _real, _levelLoad;
		internal static float _delta, _unscaledDelta;
		internal static int _frame;
		internal static bool _inFixed;
		static float _timeScale = 1f;

		public static float time => (float)(_inFixed ? _fixedTime : _time);
		public static float deltaTime => _inFixed ? fixedDeltaTime : _delta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get => _timeScale; set => _timeScale = value < 0f ? 0f : value; }
		public static float unscaledDeltaTime => _unscaledDelta;
		public static float realtimeSinceStartup => (float)_real;
		public static int frameCount => _frame;

		internal static void BeginFrame(float frameTime)
		{
			_frame++;
			_unscaledDelta = frameTime;
			// realtimeSinceStartup advances only by the frame times passed in here, not by the
			// wall clock as in Unity.
			_real += frameTime;
			_delta = frameTime * _timeScale;
			_time += _delta;
		}
		internal static void Reset()
		{
			_time = _fixedTime = _real = _levelLoad = 0;
			_delta = _unscaledDelta = 0f;
			_frame = 0;
			_inFixed = false;
			_timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
