// Stand-in for UnityEngine's Component and Behaviour: the parts attached to a GameObject, forwarding to it.
using System;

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
		public bool CompareTag(string tag) => _go.CompareTag(tag);

		public Animation animation => _go.animation;
		public Collider collider => _go.collider;
		public Renderer renderer => _go.renderer;

		public Component GetComponent(Type type) => _go.GetComponent(type);
		public T GetComponent<T>() => _go.GetComponent<T>();
		public Component GetComponent(string type) => _go.GetComponent(type);
		public Component[] GetComponents(Type type) => _go.GetComponents(type);
		public T[] GetComponents<T>() => _go.GetComponents<T>();
		public Component GetComponentInChildren(Type type) => _go.GetComponentInChildren(type);
		public T GetComponentInChildren<T>() => _go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => _go.GetComponentInChildren<T>(includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _go.GetComponentsInChildren(type, includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _go.GetComponentsInChildren<T>(includeInactive);
		public Component GetComponentInParent(Type type) => _go.GetComponentInParent(type);
		public T GetComponentInParent<T>() => _go.GetComponentInParent<T>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => _go.SendMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.BroadcastMessage(methodName, parameter, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => _go.BroadcastMessage(methodName, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _go.SendMessageUpwards(methodName, value, options);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => _go.SendMessageUpwards(methodName, options);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get => _enabled;
			set { if (_enabled == value) return; _enabled = value; if (this is MonoBehaviour mb && !_destroyed) mb.EnabledChanged(); }
		}
		public bool isActiveAndEnabled => _enabled && _go is not null && _go._active;
	}
}
