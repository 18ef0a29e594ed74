// Stand-in for UnityEngine's MonoBehaviour: the script base class with its lifecycle flags and coroutines.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnableCalled;
		internal ScriptInfo _info;

		internal override void ResetClone() { base.ResetClone(); _awoken = _started = _onEnableCalled = false; }

		// Called when the object becomes active in the hierarchy (or the script is added to an active one).
		internal void Activate()
		{
			if (!_awoken)
			{
				_awoken = true;
				EngineDriver.CallScript(_info.Awake, this);
				if (!_go._active || _destroyed) return;
			}
			if (_enabled && !_onEnableCalled) { _onEnableCalled = true; EngineDriver.CallScript(_info.OnEnable, this); }
		}
		internal void Deactivate()
		{
			if (_onEnableCalled) { _onEnableCalled = false; EngineDriver.CallScript(_info.OnDisable, this); }
			StopAllCoroutines();
		}
		internal void EnabledChanged()
		{
			if (!_awoken || !_go._active) return;
			if (_enabled && !_onEnableCalled) { _onEnableCalled = true; EngineDriver.CallScript(_info.OnEnable, this); }
			else if (!_enabled && _onEnableCalled) { _onEnableCalled = false; EngineDriver.CallScript(_info.OnDisable, this); }
		}

		public Coroutine StartCoroutine(IEnumerator routine) => EngineDriver.StartCoroutine(this, routine, null);
		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = EngineDriver.FindMethod(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return EngineDriver.CallScript(m, this, EngineDriver.Args(m, value)) is IEnumerator e ? EngineDriver.StartCoroutine(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) { foreach (var c in EngineDriver._coroutines) if (ReferenceEquals(c._owner, this) && c._method == methodName) c._done = true; }
		public void StopAllCoroutines() { foreach (var c in EngineDriver._coroutines) if (ReferenceEquals(c._owner, this)) c._done = true; }
	}
}
