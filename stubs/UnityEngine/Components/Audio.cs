// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: nothing is heard; a source plays through its clip
// (a nominal 1 s) at its pitch, timed lazily by Time.time, or until stopped when it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; } = 1f;
	}

	public class AudioListener : Behaviour { }

	public class AudioSource : Behaviour
	{
		bool _on, _paused;
		float _pos, _at, _pitch = 1f, _oneShotEnd = float.NegativeInfinity;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get => _pitch; set { Sync(); _pitch = value; } }

		float Length => clip != null ? clip.length : 0f;

		void Sync()
		{
			float now = System.Math.Max(Time.time, _at);
			if (_on && !_paused)
			{
				_pos += (now - _at) * System.Math.Abs(_pitch);
				if (!loop && _pos >= Length) { _on = false; _pos = 0f; }
			}
			_at = now;
		}

		// Seconds into the clip.
		public float time { get { Sync(); return loop && Length > 0f ? _pos % Length : _pos; } set { Sync(); _pos = value; } }
		public bool isPlaying { get { Sync(); return _on && !_paused || Time.time < _oneShotEnd; } }

		// Resumes after Pause, otherwise starts the clip from its beginning.
		public void Play()
		{
			Sync();
			if (!(_on && _paused)) { _on = clip != null; _pos = 0f; }
			_paused = false;
		}

		public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
		{
			if (clip != null) _oneShotEnd = System.Math.Max(_oneShotEnd, Time.time + clip.length / System.Math.Max(System.Math.Abs(_pitch), 1e-6f));
		}

		public void Pause() { Sync(); if (_on) _paused = true; }
		public void Stop() { Sync(); _on = _paused = false; _pos = 0f; _oneShotEnd = float.NegativeInfinity; }
	}
}
