// Stand-in for UnityEngine's Component and Behaviour: the parts attached to a GameObject, forwarding to it.

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _go;
		public GameObject gameObject => _go;
		public Transform transform => _go?._transform;
		internal override string GetName() => _go is null ? base.GetName() : _go.name;
		internal override void SetName(string value) { if (_go is null) base.SetName(value); else _go.name = value; }
		public string tag { get => _go.tag; set => _go.tag = value; }

		public Animation animation => _go.animation;
		public Collider collider => _go.collider;

		public T GetComponent<T>() => _go.GetComponent<T>();
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);

		/// <summary>
		/// Unity's Component also has SendMessage, BroadcastMessage and CompareTag; this stub
		/// offers only SendMessageUpwards of these.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessageUpwards(methodName, value, options);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb && !_destroyed) mb.EnabledChanged(); }
		}
	}
}
