// Stand-in for UnityEngine's Collider, SphereCollider and BoxCollider: shapes that rays really hit (see Physics).
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!Intersect(ray, out float d, out Vector3 n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = this };
			return true;
		}

		// The distance along the ray where it enters the shape (a ray starting inside misses, as in Unity).
		internal abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Vector3 s = transform.lossyScale;
			float r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), disc = b * b - (oc.sqrMagnitude - r * r);
			if (disc < 0f) return false;
			float t = -b - (float)System.Math.Sqrt(disc);
			if (t < 0f) return false;
			distance = t;
			normal = (ray.GetPoint(t) - c).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// Slab test in the collider's local space; the ray parameter is the same there, so it stays the world distance.
		internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Matrix4x4 m = transform.worldToLocalMatrix;
			Vector3 o = m.MultiplyPoint(ray.origin), d = m.MultiplyPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = 0; float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < min[i] - 1e-4f || o[i] > max[i] + 1e-4f) return false;	// parallel: inside the slab (flat boxes too)
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				float s = -1f;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; s = 1f; }
				if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
				if (t2 < tFar) tFar = t2;
				if (tNear > tFar) return false;
			}
			if (tNear < 0f) return false;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			distance = tNear;
			normal = (transform.rotation * n).normalized;
			return true;
		}
	}
}
