// Stand-in for the Unity player loop: the frame driver the host and tests call, scene loading, destruction,
// script lifecycle dispatch by reflection, and serialized-field filling for scene and placeholder components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	internal sealed class ScriptInfo
	{
		internal MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy;
	}

	public static class EngineDriver
	{
		public static float FrameTime = 1f / 30f;
		public static bool LogToConsole = true;
		public static string CurrentScene { get; private set; }

		sealed class Load { internal string name; internal bool additive; internal AsyncOperation op; }

		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> _scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Load> _loads = new List<Load>();
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<(Object obj, double due)> _delayed = new List<(Object, double)>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		internal static int _pass, _callbackDepth;
		static int _building, _filling;
		static string _docs;

		public static void RegisterScene(string name, Action builder) => _scenes[name] = builder;
		public static void LoadScene(string name) => Application.LoadLevel(name);
		public static IEnumerable<GameObject> RootObjects => _objects.Where(o => !o._destroyed && !o._prefab && o._transform._parent is null).ToArray();
		public static string DocumentsPath
		{
			get { var p = _docs ?? Path.Combine(Directory.GetCurrentDirectory(), "documents"); Directory.CreateDirectory(p); return p; }
			set { _docs = value; PlayerPrefs.ClearCache(); }
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }

		// The player leaving: OnApplicationPause(true) and OnApplicationQuit to the scene's objects, then each disabled and destroyed.
		public static void Quit()
		{
			foreach (var go in RootObjects) go.BroadcastMessage("OnApplicationPause", true, SendMessageOptions.DontRequireReceiver);
			foreach (var go in RootObjects) go.BroadcastMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
			Reset();
		}

		public static void Reset()
		{
			foreach (var go in _objects.ToArray()) if (!go._destroyed && go._transform._parent is null) DestroyGameObject(go);
			foreach (var so in _scriptables.ToArray()) DestroyNow(so);
			_objects.Clear(); _behaviours.Clear(); _scriptables.Clear(); _coroutines.Clear();
			_loads.Clear(); _destroyQueue.Clear(); _delayed.Clear();
			_building = _filling = _callbackDepth = 0;
			CurrentScene = null;
			Time.Reset();
			PlayerPrefs.ClearCache();
			Resources.ClearCache();
		}

		// One frame, in Unity's order.
		static void Frame()
		{
			if (WWW._pending > 0) Thread.Sleep(1);
			Time.BeginFrame(FrameTime);
			RunStarts();
			while (Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				Time._inFixed = true;
				try { RunAll(i => i.FixedUpdate); RunCoroutines(1); }
				finally { Time._inFixed = false; }
			}
			RunStarts();
			RunAll(i => i.Update);
			RunCoroutines(0);
			RunAll(i => i.LateUpdate);
			RunCoroutines(2);
			EndOfFrame();
		}

		static void RunStarts()
		{
			for (int i = 0; i < _behaviours.Count; i++)
			{
				var mb = _behaviours[i];
				if (mb._started || mb._destroyed || !mb._awoken || !mb._enabled || !mb._go._active) continue;
				mb._started = true;
				if (CallScript(mb._info.Start, mb) is IEnumerator e) StartCoroutine(mb, e, null);
			}
		}
		static void RunAll(Func<ScriptInfo, MethodInfo> pick)
		{
			int n = _behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var mb = _behaviours[i];
				if (!mb._started || mb._destroyed || !mb._enabled || !mb._go._active) continue;
				var m = pick(mb._info);
				if (m != null) CallScript(m, mb);
			}
		}
		static void RunCoroutines(int phase)
		{
			_pass++;
			foreach (var c in _coroutines.ToArray()) if (!c._done && c.Ready(phase)) c.Advance();
		}
		static void EndOfFrame()
		{
			for (int i = _delayed.Count - 1; i >= 0; i--)
				if (_delayed[i].due <= Time._time) { _destroyQueue.Add(_delayed[i].obj); _delayed.RemoveAt(i); }
			while (_destroyQueue.Count > 0)
			{
				var o = _destroyQueue[0];
				_destroyQueue.RemoveAt(0);
				if (!o._destroyed) DestroyNow(o);
			}
			for (int n = _loads.Count; n > 0 && _loads.Count > 0; n--)
			{
				var l = _loads[0];
				if (l.op != null && !l.op.allowSceneActivation) { l.op.progress = 0.9f; break; }
				_loads.RemoveAt(0);
				DoLoad(l);
			}
			_objects.RemoveAll(o => o._destroyed);
			_behaviours.RemoveAll(b => b._destroyed);
			_coroutines.RemoveAll(c => c._done);
		}

		// Scenes
		internal static void QueueLoad(string name, bool additive, AsyncOperation op) => _loads.Add(new Load { name = name, additive = additive, op = op });
		static void DoLoad(Load l)
		{
			if (!_scenes.TryGetValue(l.name, out var builder))
				Debug.LogError("Level '" + l.name + "' couldn't be loaded because it has not been added to the build settings.");
			else
			{
				if (!l.additive)
				{
					foreach (var go in RootObjects) if (!go._dontDestroy) DestroyGameObject(go);
					CurrentScene = l.name;
					Time._levelLoad = Time._time;
				}
				_building++;
				try { builder(); }
				catch (Exception e) { Debug.LogException(e); }
				finally { _building--; }
			}
			if (l.op != null) { l.op.progress = 1f; l.op.isDone = true; }
		}

		// Destruction
		internal static void QueueDestroy(Object o, float t)
		{
			if (t > 0f) _delayed.Add((o, Time._time + t));
			else if (!_destroyQueue.Contains(o)) _destroyQueue.Add(o);
		}
		internal static void DestroyNow(Object o)
		{
			switch (o)
			{
				case GameObject go: DestroyGameObject(go); break;
				case Transform _: Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead."); break;
				case Component c:
					if (c is MonoBehaviour mb)
					{
						if (mb._onEnableCalled) { mb._onEnableCalled = false; CallScript(mb._info.OnDisable, mb); }
						mb.StopAllCoroutines();
						if (mb._awoken) CallScript(mb._info.OnDestroy, mb);
					}
					c._go._components.Remove(c);
					c._destroyed = true;
					break;
				case ScriptableObject so:
					var info = Info(so.GetType());
					CallScript(info.OnDisable, so);
					CallScript(info.OnDestroy, so);
					so._destroyed = true;
					_scriptables.Remove(so);
					break;
				default: o._destroyed = true; break;
			}
		}
		static void DestroyGameObject(GameObject go)
		{
			if (go._destroyed || go._destroying) return;
			go._destroying = true;
			go.RefreshActive();
			var all = new List<GameObject>();
			void Walk(GameObject g) { all.Add(g); foreach (var t in g._transform._children) Walk(t._go); }
			Walk(go);
			foreach (var g in all)
				foreach (var c in g._components.ToArray())
					if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) { mb.StopAllCoroutines(); CallScript(mb._info.OnDestroy, mb); }
			go._transform._parent?._children.Remove(go._transform);
			go._transform._parent = null;
			foreach (var g in all)
			{
				g._destroyed = true;
				foreach (var c in g._components) c._destroyed = true;
			}
		}

		// Script calls: exceptions are logged and the frame goes on.
		internal static object CallScript(MethodInfo m, object target, object[] args = null)
		{
			if (m == null) return null;
			_callbackDepth++;
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e) { Debug.LogException(e); return null; }
			finally { _callbackDepth--; }
		}
		// A message that names a coroutine method starts it, as in Unity.
		internal static void CallMessage(MethodInfo m, MonoBehaviour mb, object[] args = null)
		{
			if (CallScript(m, mb, args) is IEnumerator e) StartCoroutine(mb, e, m.Name);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!mb._go._active) { Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!"); return null; }
			var c = new Coroutine { _owner = mb, _root = routine, _method = method };
			c._stack.Push(routine);
			_coroutines.Add(c);
			c.Advance();
			return c;
		}

		internal static void Register(MonoBehaviour mb) { mb._info = Info(mb.GetType()); _behaviours.Add(mb); }
		internal static void RegisterScriptable(ScriptableObject so)
		{
			_scriptables.Add(so);
			var info = Info(so.GetType());
			CallScript(info.Awake, so);
			CallScript(info.OnEnable, so);
		}

		static readonly Dictionary<Type, ScriptInfo> _infos = new Dictionary<Type, ScriptInfo>();
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// Methods of script classes: the most derived class that declares the name wins; engine classes are not searched.
		static MethodInfo[] Methods(Type t, string name)
		{
			if (_methods.TryGetValue((t, name), out var ms)) return ms;
			ms = Array.Empty<MethodInfo>();
			for (var b = t; b != null && b.Namespace != "UnityEngine"; b = b.BaseType)
			{
				var found = b.GetMethods(Declared).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
				if (found.Length > 0) { ms = found; break; }
			}
			return _methods[(t, name)] = ms;
		}
		internal static ScriptInfo Info(Type t)
		{
			if (_infos.TryGetValue(t, out var i)) return i;
			MethodInfo M(string n) => Methods(t, n).FirstOrDefault(m => m.GetParameters().Length == 0);
			return _infos[t] = new ScriptInfo
			{
				Awake = M("Awake"), Start = M("Start"), Update = M("Update"), LateUpdate = M("LateUpdate"), FixedUpdate = M("FixedUpdate"),
				OnEnable = M("OnEnable"), OnDisable = M("OnDisable"), OnDestroy = M("OnDestroy"),
			};
		}
		internal static MethodInfo FindMethod(Type t, string name, object value)
		{
			MethodInfo zero = null, one = null;
			foreach (var m in Methods(t, name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) zero ??= m;
				else if (value == null || ps[0].ParameterType.IsInstanceOfType(value)) one ??= m;
			}
			return value != null ? one ?? zero : zero ?? one;
		}
		internal static object[] Args(MethodInfo m, object value)
		{
			var ps = m.GetParameters();
			if (ps.Length == 0) return null;
			var pt = ps[0].ParameterType;
			return new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
		}

		// Types by class name across the assemblies built on this one (AddComponent(string)).
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out var t)) return t;
			var me = typeof(Object).Assembly;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a != me && !a.GetReferencedAssemblies().Any(r => r.Name == me.GetName().Name)) continue;
				Type[] ts;
				try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
				t = ts.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x));
				if (t != null) return _types[name] = t;
			}
			return null;
		}

		// A concrete type for an abstract one (Renderer -> MeshRenderer, Collider -> BoxCollider, else the nearest subclass).
		static readonly Dictionary<string, string> _preferred = new Dictionary<string, string> { ["Renderer"] = "MeshRenderer", ["Collider"] = "BoxCollider", ["Texture"] = "Texture2D" };
		internal static Type Concrete(Type t)
		{
			if (t == null || !t.IsAbstract) return t;
			Type pick = _preferred.TryGetValue(t.Name, out var pn) ? t.Assembly.GetType("UnityEngine." + pn) : null;
			int Depth(Type x) { int d = 0; for (; x != t; x = x.BaseType) d++; return d; }
			return pick ?? t.Assembly.GetTypes().Where(x => !x.IsAbstract && !x.IsGenericTypeDefinition && t.IsAssignableFrom(x))
				.OrderBy(Depth).ThenBy(x => x.Name, StringComparer.Ordinal).FirstOrDefault();
		}

		// Serialized fields: filled while a scene builder adds components (not from inside scripts), and on placeholder objects.
		internal static bool ShouldFill(GameObject go) => _filling == 0 && (go._placeholder ? !go._noFill : _building > 0 && _callbackDepth == 0);
		internal static void FillFields(Component c)
		{
			_filling++;
			try
			{
				for (var t = c.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
					foreach (var f in t.GetFields(Declared))
					{
						if (f.IsInitOnly || f.IsDefined(typeof(HideInInspector), false)) continue;
						if (f.IsPublic ? f.IsDefined(typeof(NonSerializedAttribute), false) : !f.IsDefined(typeof(SerializeField), false)) continue;
						var ft = f.FieldType;
						if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
						if ((Object)f.GetValue(c) != null) continue;
						// Unlike Unity, where an unassigned reference field stays null, each null
						// GameObject or Component field filled here gets a new child object named
						// after the field. The child itself goes into a GameObject field and its
						// transform into a Transform field. Any other component type is added to
						// the child, with an abstract type resolved by Concrete, so a null
						// Collider field named hitBox gets a child hitBox holding a BoxCollider.
						var child = new GameObject(f.Name) { _placeholder = true, _noFill = true };
						child._transform.SetParent(c.transform, false);
						object v = ft == typeof(GameObject) ? child : ft.IsAssignableFrom(typeof(Transform)) ? child._transform : child.AddComponent(Concrete(ft), false);
						if (v != null) f.SetValue(c, v);
					}
			}
			finally { _filling--; }
		}

		// A blank asset of any Object type: the constructor with the fewest parameters that works, given default arguments.
		internal static Object Blank(Type type, string name)
		{
			if (typeof(ScriptableObject).IsAssignableFrom(type)) { var so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
			type = Concrete(type);
			Object o = null;
			foreach (var ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(c => c.GetParameters().Length))
			{
				try { o = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); break; }
				catch (Exception) { }
			}
			o ??= (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			o.name = name;
			return o;
		}

		internal static Object[] FindObjects(Type type)
		{
			var r = new List<Object>();
			foreach (var go in _objects)
			{
				if (go._destroyed || !go._active) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go._components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			foreach (var so in _scriptables) if (type.IsInstanceOfType(so)) r.Add(so);
			if (!typeof(Object).IsAssignableFrom(type) || type.IsInterface) return r.ToArray();
			var a = (Object[])Array.CreateInstance(type, r.Count);
			r.CopyTo(a);
			return a;
		}
	}
}
