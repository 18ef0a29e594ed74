// Stand-in for UnityEngine's Animation, AnimationState and AnimationClip: the clips are blank (no events, a nominal 0.5 s), and
// states progress lazily from Time.time while the component is enabled on an active object.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; } = 0.5f;
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		readonly Animation _anim;
		float _speed = 1f;
		internal float _t, _at, _endAt;	// time, the animation clock it was taken at, the clock when the state last ended
		internal bool _on;

		internal AnimationState(Animation anim, string name, AnimationClip clip) { _anim = anim; this.name = name; this.clip = clip; }

		public string name { get; }
		public AnimationClip clip { get; }
		public int layer { get; set; }
		public float weight { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length => clip.length;
		public float time { get { _anim.Sync(); return _t; } set { _at = _anim.Sync(); _t = value; } }
		public float speed { get => _speed; set { _anim.Sync(); _speed = value; } }

		// Once (the default) stops at the end and rewinds; Loop, PingPong and ClampForever never end.
		bool Ends { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode; return w == WrapMode.Default || w == WrapMode.Once; } }

		internal void Start(float clock) { _on = true; _at = clock; }
		internal void Halt(float clock) { _on = false; _t = 0f; _at = _endAt = clock; }

		// Moves the state on to the clock; false once it is not playing.
		internal bool Advance(float clock)
		{
			if (!_on) return false;
			float t0 = _t;
			_t += (clock - _at) * _speed;
			if (Ends && (_speed > 0f && _t >= length || _speed < 0f && _t <= 0f))
			{
				_endAt = _at + System.Math.Max(0f, ((_speed > 0f ? length : 0f) - t0) / _speed);
				_on = false; _t = 0f;
			}
			_at = clock;
			return _on;
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		List<(AnimationState state, float at)> _queue = new List<(AnimationState, float)>();
		float _clock, _last = Time.time;
		bool _wasActive;
		AnimationClip _clip;

		public bool playAutomatically { get; set; } = true;
		public bool animatePhysics { get; set; }
		// The saved object's default clip, blank here.
		public AnimationClip clip { get => _clip ??= new AnimationClip { name = gameObject.name }; set => _clip = value; }

		public new bool enabled { get => base.enabled; set { Sync(); base.enabled = value; } }

		// An instantiated copy starts with states of its own.
		internal override void ResetClone()
		{
			base.ResetClone();
			_states = new Dictionary<string, AnimationState>(); _queue = new List<(AnimationState, float)>();
			_clock = 0f; _last = Time.time; _wasActive = false;
		}

		// Any name gives a state, made on demand with a blank clip, since the real clips aren't available.
		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out AnimationState s))
					_states[name] = s = new AnimationState(this, name, name == clip.name ? clip : new AnimationClip { name = name });
				return s;
			}
		}

		// Brings every state up to now: the clock runs while enabled on an active object; queued states start as the
		// others end; becoming active plays the default clip if playAutomatically.
		internal float Sync()
		{
			float now = System.Math.Max(Time.time, _last);	// fixed steps may read a slightly earlier time
			bool active = gameObject != null && gameObject.activeInHierarchy;
			if (active && base.enabled) _clock += now - _last;
			_last = now;
			bool activated = active && !_wasActive;
			_wasActive = active;

			bool any = false;
			foreach (AnimationState s in _states.Values) any |= s.Advance(_clock);
			while (!any && _queue.Count > 0)
			{
				var (q, start) = _queue[0];
				_queue.RemoveAt(0);
				foreach (AnimationState s in _states.Values) start = System.Math.Max(start, s._endAt);
				q._t = 0f;
				q.Start(System.Math.Min(start, _clock));
				any = q.Advance(_clock);
			}
			if (activated && playAutomatically)
			{
				AnimationState d = this[clip.name];
				StopLayer(d, PlayMode.StopSameLayer);
				d._t = 0f;
				d.Start(_clock);
			}
			return _clock;
		}

		void StopLayer(AnimationState st, PlayMode mode)
		{
			foreach (AnimationState s in _states.Values)
				if (s != st && s._on && (mode == PlayMode.StopAll || s.layer == st.layer)) s.Halt(_clock);
		}

		public bool isPlaying
		{
			get
			{
				Sync();
				foreach (AnimationState s in _states.Values) if (s._on) return true;
				return false;
			}
		}

		public bool IsPlaying(string name) { Sync(); return _states.TryGetValue(name, out AnimationState s) && s._on; }

		public bool Play(PlayMode mode = PlayMode.StopSameLayer) => Play(clip.name, mode);

		// Stops the others (same layer or all); a state already playing goes on without rewinding, as in Unity.
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			float c = Sync();
			AnimationState st = this[animation];
			StopLayer(st, mode);
			if (!st._on) st.Start(c);
			return true;
		}

		// Nothing is drawn, so a cross-fade is a Play.
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

		// Starts when every other state has ended (CompleteOthers) or at once (PlayNow).
		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState st = this[animation];
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
			else _queue.Add((st, _clock));
			return st;
		}

		public void Stop()
		{
			float c = Sync();
			foreach (AnimationState s in _states.Values) s.Halt(c);
			_queue.Clear();
		}

		// Applies the states at their current times: with blank clips there is nothing to pose, so it only brings them up to date.
		public void Sample() { Sync(); }
	}
}
