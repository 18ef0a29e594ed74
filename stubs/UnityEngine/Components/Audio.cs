// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: nothing is heard; a source plays for its clip's length
// (by Time.time, pitch counted), or until stopped when it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool _on, _paused;
		float _start, _pausedAt, _oneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;

		float Now => _paused ? _pausedAt : Time.time;
		float Length => clip != null ? clip.length : 0f;

		// Seconds into the clip.
		public float time
		{
			get
			{
				Check();
				if (!_on || Length <= 0f) return 0f;
				float t = (Now - _start) * System.Math.Abs(pitch);
				return loop ? t % Length : System.Math.Min(t, Length);
			}
			set { _start = Now - value / System.Math.Max(System.Math.Abs(pitch), 1e-6f); }
		}

		public bool isPlaying
		{
			get
			{
				Check();
				return _on && !_paused || Time.time < _oneShotEnd;
			}
		}

		void Check() { if (_on && !_paused && !loop && (Time.time - _start) * System.Math.Abs(pitch) >= Length) _on = false; }

		// Resumes after Pause, otherwise starts the clip from its beginning.
		public void Play()
		{
			if (_on && _paused) { _start += Time.time - _pausedAt; _paused = false; return; }
			_on = clip != null; _paused = false; _start = Time.time;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) _oneShotEnd = System.Math.Max(_oneShotEnd, Time.time + clip.length / System.Math.Max(System.Math.Abs(pitch), 1e-6f));
		}

		public void Pause() { if (_on && !_paused) { _paused = true; _pausedAt = Time.time; } }
		public void Stop() { _on = _paused = false; _oneShotEnd = float.NegativeInfinity; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}
}
