// Stand-in for UnityEngine's ParticleSystem: settings kept, nothing drawn; it plays from its creation (play on awake) until its
// duration passes, or until stopped when it loops, timed lazily by Time.time.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool _on, _paused;
		float _t, _at;

		public ParticleSystem() { _on = true; _at = Time.time; }	// plays on awake, as a saved system does by default
		internal override void ResetClone() { base.ResetClone(); _on = true; _paused = false; _t = 0f; _at = Time.time; }

		public float duration { get; } = 5f;
		public bool loop { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public bool enableEmission { get; set; } = true;
		public float startLifetime { get; set; } = 5f;

		void Sync()
		{
			float now = System.Math.Max(Time.time, _at);
			if (_on && !_paused) _t += (now - _at) * playbackSpeed;
			_at = now;
			if (_on && !loop && _t >= duration) _on = false;
		}

		public bool isPlaying { get { Sync(); return _on && !_paused; } }
		public bool isPaused { get { Sync(); return _on && _paused; } }

		// Each call also reaches the particle systems below this one when withChildren.
		void Each(bool withChildren, System.Action<ParticleSystem> act)
		{
			act(this);
			if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) act(p);
		}

		// Resumes a paused system; otherwise starts from the beginning unless already playing.
		public void Play(bool withChildren = true) => Each(withChildren, p => { p.Sync(); if (!p._on) p._t = 0f; p._on = true; p._paused = false; });
		public void Pause(bool withChildren = true) => Each(withChildren, p => { p.Sync(); if (p._on) p._paused = true; });

		// Fast-forwards by t seconds and leaves the system paused, as in Unity.
		public void Simulate(float t, bool withChildren = true, bool restart = true) =>
			Each(withChildren, p => { p.Sync(); if (restart) p._t = 0f; p._t += t; p._on = p._paused = true; p.Sync(); });
	}
}
