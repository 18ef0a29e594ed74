// Stand-in for UnityEngine.Object: names, instance ids, Unity's "fake null" for destroyed objects, Destroy, Instantiate, FindObjectsOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _id = Interlocked.Increment(ref _nextId);
		internal bool _destroyed;
		string _name = "";

		public string name { get => GetName(); set => SetName(value); }
		internal virtual string GetName() => _name;
		internal virtual void SetName(string value) { _name = value ?? ""; }

		static bool Alive(Object o) => o is not null && !o._destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !Alive(a), bn = !Alive(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object other) => (other is null || other is Object) && this == (Object)other;
		public override int GetHashCode() => _id;
		public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if (Alive(obj)) EngineDriver.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
		/// <summary>
		/// The allowDestroyingAssets argument is ignored here and any live object is destroyed at
		/// once, whereas Unity refuses to destroy an asset unless that argument is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (Alive(obj)) EngineDriver.DestroyNow(obj); }
		/// <summary>
		/// Marks the root of the hierarchy even when given a child or a component on a child,
		/// whereas Unity accepts only root objects and logs a warning for any other.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (Alive(go)) go.transform.root.gameObject._dontDestroy = true;
		}
		public static Object[] FindObjectsOfType(Type type) => EngineDriver.FindObjects(type);
		public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);

		public static Object Instantiate(Object original) => Clone(original, null, Quaternion.identity);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, Quaternion.identity);

		// Cloned objects get fresh engine state; MonoBehaviour and GameObject add to this.
		internal virtual void ResetClone() { _id = Interlocked.Increment(ref _nextId); _destroyed = false; }

		static Object Clone(Object original, Vector3? pos, Quaternion rot)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.ResetClone();
				copy.name = original.name + "(Clone)";
				if (copy is ScriptableObject so) EngineDriver.RegisterScriptable(so);
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			if (pos.HasValue) { root.transform.position = pos.Value; root.transform.rotation = rot; }
			foreach (var o in map.Values) if (o is Component c && !(c is Transform)) Remap(c, map);
			root.RefreshActive();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, false) { _tag = src._tag, layer = src.layer, isStatic = src.isStatic, _activeSelf = src._activeSelf, _placeholder = src._placeholder, _noFill = src._noFill };
			map[src] = go;
			Transform st = src.transform, t = go.transform;
			t._lp = st._lp; t._lr = st._lr; t._ls = st._ls;
			map[st] = t;
			foreach (var c in src._components)
			{
				if (c is Transform) continue;
				// Every field is copied memberwise, private non-serialized ones included, whereas
				// in Unity a clone's non-serialized fields get fresh default values; Remap below
				// clears only those that point back at the component itself.
				var c2 = (Component)c.MemberwiseClone();
				c2.ResetClone();
				c2._go = go;
				go._components.Add(c2);
				map[c] = c2;
				if (c2 is MonoBehaviour mb) EngineDriver.Register(mb);
			}
			foreach (var ch in st._children)
			{
				var cg = CloneTree(ch.gameObject, map);
				cg.transform._parent = t;
				t._children.Add(cg.transform);
			}
			return go;
		}

		// Fields are copied memberwise; references into the cloned hierarchy are re-pointed to the clones; arrays and lists are copied; delegates are not carried over.
		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v == null) continue;
					if (v is Delegate) f.SetValue(c, null);
					else if (v is Object uo)
					{
						// A non-serialized field pointing at the component itself is not carried over (Unity copies only serialized fields).
						if (ReferenceEquals(map.GetValueOrDefault(uo), c) && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) f.SetValue(c, null);
						else if (map.TryGetValue(uo, out var n)) f.SetValue(c, n);
					}
					else if (v is Array arr)
					{
						var a2 = (Array)arr.Clone();
						if (a2.Rank == 1 && !a2.GetType().GetElementType().IsValueType)
							for (int i = 0; i < a2.Length; i++) if (a2.GetValue(i) is Object e && map.TryGetValue(e, out var n)) a2.SetValue(n, i);
						f.SetValue(c, a2);
					}
					else if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
					{
						var l2 = (IList)Activator.CreateInstance(v.GetType(), list);
						for (int i = 0; i < l2.Count; i++) if (l2[i] is Object e && map.TryGetValue(e, out var n)) l2[i] = n;
						f.SetValue(c, l2);
					}
				}
		}
	}
}
