// Stand-in for UnityEngine's Transform: the hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _lp, _ls = Vector3.one;
		internal Quaternion _lr = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get => _lp; set => _lp = value; }
		public Quaternion localRotation { get => _lr; set => _lr = value; }
		public Vector3 localScale { get => _ls; set => _ls = value; }
		public Vector3 position
		{
			get => _parent is null ? _lp : _parent.TransformPoint(_lp);
			set => _lp = _parent is null ? value : _parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => _parent is null ? _lr : _parent.rotation * _lr;
			set => _lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}
		/// <summary>
		/// The scales are multiplied axis by axis and rotation is ignored, so under a rotated
		/// parent with uneven scale this can differ from Unity, which derives lossyScale from the
		/// full world matrix.
		/// </summary>
		public Vector3 lossyScale => _parent is null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
		public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
		public Matrix4x4 localToWorldMatrix
		{
			get { var m = Matrix4x4.TRS(_lp, _lr, _ls); return _parent is null ? m : _parent.localToWorldMatrix * m; }
		}
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		static float Div(float a, float b) => b == 0f ? 0f : a / b;
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
		public Vector3 TransformPoint(Vector3 p)
		{
			var r = _lp + _lr * Vector3.Scale(_ls, p);
			return _parent is null ? r : _parent.TransformPoint(r);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var q = _parent is null ? p : _parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(_lr) * (q - _lp), _ls);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);
		public void Rotate(Vector3 eulerAngles, Space relativeTo = Space.Self) => Turn(Quaternion.Euler(eulerAngles), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
		void Turn(Quaternion q, Space relativeTo) { if (relativeTo == Space.Self) _lr = _lr * q; else rotation = q * rotation; }
		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// Hierarchy
		public Transform parent { get => _parent; set => SetParent(value, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent is not null && parent._destroyed) parent = null;
			if (ReferenceEquals(parent, _parent)) return;
			for (var t = parent; t is not null; t = t._parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make " + name + " a child of itself."); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			_parent?._children.Remove(this);
			_parent = parent;
			parent?._children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				// The world scale is kept by dividing axis by axis by the parent's lossyScale,
				// with 0 on any axis where that scale is 0, so with rotated, unevenly scaled
				// parents the result can differ from Unity's.
				_ls = parent is null ? ws : Div(ws, parent.lossyScale);
			}
			_go.RefreshActive();
		}
		public Transform root { get { var t = this; while (t._parent is not null) t = t._parent; return t; } }
		public int childCount => _children.Count;
		public int GetChildCount() => _children.Count;
		public Transform GetChild(int index) => _children[index];
		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

		// Find a direct child by name, or a descendant by a path such as "a/b".
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t._children) if (c._go.name == part) { next = c; break; }
				if (next is null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
	}
}
