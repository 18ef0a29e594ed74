// Stand-in for UnityEngine's Mesh: it keeps its vertex data and index lists; normals and bounds are computed from them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum MeshTopology { Triangles = 0, Quads = 2 }

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		List<(int[] indices, MeshTopology topology)> _subMeshes = new List<(int[], MeshTopology)>();

		internal override void ResetClone() { base.ResetClone(); var s = _subMeshes.ToArray(); _subMeshes = new List<(int[], MeshTopology)>(s); }

		public Vector3[] vertices { get => (Vector3[])_vertices.Clone(); set { _vertices = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public int vertexCount => _vertices.Length;

		public Bounds bounds
		{
			get
			{
				if (_vertices.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
				var b = new Bounds(_vertices[0], Vector3.zero);
				foreach (Vector3 v in _vertices) b.Encapsulate(v);
				return b;
			}
		}

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			while (_subMeshes.Count <= submesh) _subMeshes.Add((new int[0], MeshTopology.Triangles));
			_subMeshes[submesh] = ((int[])indices.Clone(), topology);
		}


		// Each vertex gets the normalized sum of the normals of the triangles and quads that use it.
		public void RecalculateNormals()
		{
			var n = new Vector3[_vertices.Length];
			foreach (var (idx, topo) in _subMeshes)
			{
				int step = topo == MeshTopology.Triangles ? 3 : topo == MeshTopology.Quads ? 4 : 0;
				for (int i = 0; step > 0 && i + step <= idx.Length; i += step)
				{
					Vector3 f = Vector3.Cross(_vertices[idx[i + 1]] - _vertices[idx[i]], _vertices[idx[i + 2]] - _vertices[idx[i]]);
					for (int k = 0; k < step; k++) n[idx[i + k]] += f;
				}
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}

		// Reorders the data for the GPU in Unity; nothing to do without one.
		public void Optimize() { }

		public void Clear()
		{
			_vertices = new Vector3[0]; uv = new Vector2[0]; normals = new Vector3[0];
			_subMeshes.Clear();
		}

		internal void CopyFrom(Mesh m)
		{
			_vertices = m.vertices; uv = (Vector2[])m.uv.Clone(); normals = (Vector3[])m.normals.Clone();
			_subMeshes.Clear();
			foreach (var s in m._subMeshes) _subMeshes.Add(((int[])s.indices.Clone(), s.topology));
		}
	}
}
