// Stand-in for UnityEngine's coroutine types: Coroutine, the yield instructions and AsyncOperation, with the stepping of a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction { internal readonly float _seconds; public WaitForSeconds(float seconds) { _seconds = seconds; } }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal string _method;
		internal bool _done;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		object _wait;
		int _frame, _pass;
		double _until;

		// Phase 0: after Update; 1: after a fixed step; 2: end of frame.
		internal bool Ready(int phase)
		{
			if (_wait is WaitForFixedUpdate) return phase == 1 && _pass < EngineDriver._pass;
			if (_wait is WaitForEndOfFrame) return phase == 2 && _pass < EngineDriver._pass;
			if (phase != 0 || _frame >= Time.frameCount) return false;
			switch (_wait)
			{
				case WaitForSeconds _: return Time._time >= _until;
				case Coroutine c: return c._done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				default: return true;
			}
		}

		// Runs the coroutine to its next yield; a yielded IEnumerator runs nested to its end first.
		internal void Advance()
		{
			while (!_done)
			{
				var e = _stack.Peek();
				bool more;
				EngineDriver._callbackDepth++;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); _done = true; return; }
				finally { EngineDriver._callbackDepth--; }
				if (_done) return;
				if (!more)
				{
					_stack.Pop();
					if (_stack.Count == 0) _done = true;
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator nested) { _stack.Push(nested); continue; }
				_wait = y;
				_frame = Time.frameCount;
				_pass = EngineDriver._pass;
				if (y is WaitForSeconds w) _until = Time._time + w._seconds;
				return;
			}
		}
	}
}
