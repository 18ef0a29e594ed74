// Stand-in for UnityEngine's GameObject: components, active flags, tags, layers, messages and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal readonly Transform _transform;
		internal string _tag = "Untagged";
		// _active caches activeInHierarchy; _prefab marks an asset template (never in a scene);
		// _placeholder objects add what GetComponent asks of them; _noFill ones don't fill serialized fields.
		internal bool _activeSelf = true, _active, _prefab, _placeholder, _noFill, _dontDestroy, _destroying;
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { _active = true; }
		internal GameObject(string name, bool prefab)
		{
			this.name = name;
			_prefab = prefab;
			_transform = new Transform { _go = this };
			_components.Add(_transform);
			EngineDriver._objects.Add(this);
		}

		public Transform transform => _transform;
		/// <summary>
		/// Unity rejects a tag that is not defined in its tag manager; this stub stores any string,
		/// turns null into Untagged, and FindGameObjectsWithTag just finds no match for an unknown
		/// tag.
		/// </summary>
		public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => _active;
		public void SetActive(bool value) { if (_activeSelf == value) return; _activeSelf = value; RefreshActive(); }

		public Animation animation => GetComponent<Animation>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		// A blank clip has no curves, so sampling it changes nothing.
		public void SampleAnimation(AnimationClip clip, float time) { }

		// Recomputes activeInHierarchy, sending Awake/OnEnable or OnDisable down the hierarchy when it changes.
		internal void RefreshActive()
		{
			var p = _transform._parent;
			bool now = _activeSelf && !_destroying && (p is null ? !_prefab : p._go._active);
			if (now == _active) return;
			_active = now;
			foreach (var c in _components.ToArray())
				if (c is MonoBehaviour mb && !mb._destroyed)
				{
					if (now) mb.Activate(); else mb.Deactivate();
					if (_active != now) return;
				}
			foreach (var t in _transform._children.ToArray()) t._go.RefreshActive();
		}

		// Components
		internal Component Find(Type type)
		{
			foreach (var c in _components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// <summary>
		/// Unity's GetComponent and its InChildren lookups give null or an empty array when nothing
		/// matches. In this stub, a placeholder object instead adds a component of the asked type,
		/// or a concrete subclass for an abstract one, and returns it. Non-placeholder objects
		/// return null as Unity does.
		/// </summary>
		internal Component AutoAdd(Type type)
		{
			if (!_placeholder || !typeof(Component).IsAssignableFrom(type) || type == typeof(Transform) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
			var t = EngineDriver.Concrete(type);
			return t == null ? null : AddComponent(t);
		}
		public Component GetComponent(Type type) => Find(type) ?? AutoAdd(type);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => Cast<T>(Collect(typeof(T), false, false));
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var c = FindInChildren(type, includeInactive);
			return c is null && (includeInactive || _active) ? AutoAdd(type) : c;
		}
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Cast<T>(ChildrenOrAdd(typeof(T), includeInactive));

		Component FindInChildren(Type type, bool inc)
		{
			if (!inc && !_active) return null;
			var c = Find(type);
			if (c is not null) return c;
			foreach (var t in _transform._children) if ((c = t._go.FindInChildren(type, inc)) is not null) return c;
			return null;
		}
		List<Component> Collect(Type type, bool children, bool inc, List<Component> into = null)
		{
			into ??= new List<Component>();
			if (children && !inc && !_active) return into;
			foreach (var c in _components) if (type.IsInstanceOfType(c)) into.Add(c);
			if (children) foreach (var t in _transform._children) t._go.Collect(type, true, inc, into);
			return into;
		}
		List<Component> ChildrenOrAdd(Type type, bool inc)
		{
			var l = Collect(type, true, inc);
			if (l.Count == 0 && !type.IsAbstract && (inc || _active)) { var c = AutoAdd(type); if (c is not null) l.Add(c); }
			return l;
		}
		static T[] Cast<T>(List<Component> l) { var a = new T[l.Count]; for (int i = 0; i < a.Length; i++) a[i] = (T)(object)l[i]; return a; }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(string className)
		{
			var t = EngineDriver.FindType(className);
			if (t == null) { Debug.LogError("AddComponent: can't add script behaviour '" + className + "': the class can't be found."); return null; }
			return AddComponent(t);
		}
		public Component AddComponent(Type componentType) => AddComponent(componentType, EngineDriver.ShouldFill(this));
		internal Component AddComponent(Type t, bool fill)
		{
			if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t) || t == typeof(Transform) || _destroyed)
			{
				Debug.LogError("AddComponent: can't add a component of type " + t + " to " + name);
				return null;
			}
			foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && Find(rt) is null) AddComponent(EngineDriver.Concrete(rt), fill);
			var c = (Component)Activator.CreateInstance(t, true);
			c._go = this;
			_components.Add(c);
			if (fill) EngineDriver.FillFields(c);
			if (c is MonoBehaviour mb)
			{
				EngineDriver.Register(mb);
				if (_active) mb.Activate();
			}
			return c;
		}

		// Messages go to the MonoBehaviours of active objects, enabled or not.
		internal bool Deliver(string method, object value)
		{
			if (!_active) return false;
			bool any = false;
			foreach (var c in _components.ToArray())
				if (c is MonoBehaviour mb && !mb._destroyed)
				{
					var m = EngineDriver.FindMethod(mb.GetType(), method, value);
					if (m == null) continue;
					any = true;
					EngineDriver.CallMessage(m, mb, EngineDriver.Args(m, value));
				}
			return any;
		}
		bool Broadcast(string method, object value)
		{
			bool any = Deliver(method, value);
			foreach (var t in _transform._children.ToArray()) any |= t._go.Broadcast(method, value);
			return any;
		}
		static void Check(bool any, string method, SendMessageOptions options)
		{
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Check(Deliver(methodName, value), methodName, options);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Check(Broadcast(methodName, parameter), methodName, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (var t = _transform; t is not null; t = t._parent) any |= t._go.Deliver(methodName, value);
			Check(any, methodName, options);
		}

		// Finding
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			var parts = name.Trim('/').Split('/');
			foreach (var go in EngineDriver._objects)
			{
				if (!go._active || go.name != parts[parts.Length - 1]) continue;
				var t = go._transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t._parent; if (t is null || t._go.name != parts[i]) break; }
				if (i < 0 && (!rooted || t._parent is null)) return go;
			}
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag) => EngineDriver._objects.FindAll(go => go._active && go._tag == tag).ToArray();
	}
}
