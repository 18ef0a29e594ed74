// Stand-in for UnityEngine's AudioSource and AudioClip: nothing is heard; a source plays through its clip
// (a nominal 1 s) at its pitch, timed lazily by Time.time, or until stopped when it loops.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		bool _on;
		float _pos, _at, _pitch = 1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float pitch { get => _pitch; set { Sync(); _pitch = value; } }

		float Length => clip != null ? clip.length : 0f;

		void Sync()
		{
			float now = System.Math.Max(Time.time, _at);
			if (_on)
			{
				_pos += (now - _at) * System.Math.Abs(_pitch);
				if (!loop && _pos >= Length) { _on = false; _pos = 0f; }
			}
			_at = now;
		}

		public bool isPlaying { get { Sync(); return _on; } }

		// Starts the clip from its beginning.
		public void Play() { Sync(); _on = clip != null; _pos = 0f; }
		public void Stop() { Sync(); _on = false; _pos = 0f; }
	}
}
