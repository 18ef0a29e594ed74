// Stand-in for UnityEngine's Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter and LineRenderer: they keep their settings; nothing is drawn.
namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		Material[] _shared = new Material[1];
		bool _own;	// renderer.material has been made this renderer's own copy

		// An instantiated copy shares the materials until it asks for its own.
		internal override void ResetClone() { base.ResetClone(); _own = false; }

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		// As in Unity, the first read makes copies of the shared materials for this renderer (a blank one where there is none).
		public Material material { get => materials[0]; set { _shared = new[] { value }; _own = true; } }
		public Material[] materials
		{
			get
			{
				if (!_own)
				{
					if (_shared.Length == 0) _shared = new Material[1];
					for (int i = 0; i < _shared.Length; i++) _shared[i] = _shared[i] != null ? new Material(_shared[i]) : new Material(Shader.Find("Diffuse"));
					_own = true;
				}
				return (Material[])_shared.Clone();
			}
			set { _shared = (Material[])value.Clone(); _own = true; }
		}

		internal virtual Mesh RenderedMesh => GetComponent<MeshFilter>()?.sharedMesh;

		// World-space box around the mesh; a blank mesh counts as a unit cube around the object's origin.
		public Bounds bounds
		{
			get
			{
				Mesh m = RenderedMesh;
				Bounds local = m != null && m.vertexCount > 0 ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				Matrix4x4 w = transform.localToWorldMatrix;
				Vector3 e = local.extents;
				var b = new Bounds(w.MultiplyPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(w.MultiplyPoint(local.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		internal override Mesh RenderedMesh => sharedMesh;

		// The current pose: without bone animation, the mesh as it is.
		public void BakeMesh(Mesh mesh) { if (sharedMesh != null) mesh.CopyFrom(sharedMesh); else mesh.Clear(); }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh ??= new Mesh(); set => sharedMesh = value; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] _positions = new Vector3[2];
		float _startWidth = 1f, _endWidth = 1f;

		public void SetVertexCount(int count) { System.Array.Resize(ref _positions, System.Math.Max(0, count)); }
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= _positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			_positions[index] = position;
		}
		public void SetWidth(float start, float end) { _startWidth = start; _endWidth = end; }
	}
}
