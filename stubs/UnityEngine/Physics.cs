// Stand-in for UnityEngine's physics (Unity 4): colliders answer rays and area queries by their axis-aligned bounds, and
// tell when they meet and part (trigger messages); no simulation of bodies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		internal float distance;
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, -1); }

		// Every collider sits on the Default layer (bit 0 of the mask). Hits come nearest first.
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if ((layerMask & 1) == 0)
				return hits.ToArray();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				float d;
				if (c.enabled && c.gameObject.activeInHierarchy && Hit(ray, c.bounds, out d) && d <= distance)
					hits.Add(new RaycastHit { collider = c, distance = d });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// Slab test of a ray against a box; d is where the ray enters it (0 when it starts inside).
		static bool Hit(Ray ray, Bounds b, out float d)
		{
			float near = 0f, far = float.PositiveInfinity;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] dir = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { b.min.x, b.min.y, b.min.z };
			float[] max = { b.max.x, b.max.y, b.max.z };
			d = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(dir[i]) < 1E-8f)
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				near = Math.Max(near, t1);
				far = Math.Min(far, t2);
				if (near > far)
					return false;
			}
			d = near;
			return true;
		}

		// Pairs of colliders that overlapped at the last physics step.
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// The physics step's trigger messages: a collider's object hears OnTriggerEnter(other) when its bounds come to
		// overlap another enabled collider's, and OnTriggerExit(other) when they part.
		internal static void SendTriggers()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled && c.gameObject.activeInHierarchy)
					live.Add(c);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in live)
				foreach (Collider b in live)
					if (a != b && Overlap(a.bounds, b.bounds))
						now.Add((a, b));
			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			foreach (var pair in now)
				if (!before.Contains(pair) && pair.Item1)
					pair.Item1.SendMessage("OnTriggerEnter", pair.Item2, SendMessageOptions.DontRequireReceiver);
			foreach (var pair in before)
				if (!now.Contains(pair) && pair.Item1 && pair.Item1.gameObject.activeInHierarchy)
					pair.Item1.SendMessage("OnTriggerExit", pair.Item2, SendMessageOptions.DontRequireReceiver);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
		}

		internal static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);

		internal static void Reset() { gravity = new Vector2(0f, -9.81f); }

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
		{
			float xMin = Math.Min(pointA.x, pointB.x), xMax = Math.Max(pointA.x, pointB.x);
			float yMin = Math.Min(pointA.y, pointB.y), yMax = Math.Max(pointA.y, pointB.y);
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled || !c.gameObject.activeInHierarchy)
					continue;
				Bounds b = c.bounds;
				if (b.min.x <= xMax && b.max.x >= xMin && b.min.y <= yMax && b.max.y >= yMin)
					found.Add(c);
			}
			return found.ToArray();
		}
	}

	public class Collider : Component
	{
		bool enabledField = true;

		public bool enabled { get { return enabledField; } set { enabledField = value; } }

		// A point at the object's position, for a collider with no shape of its own.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		// The rotation of the box is not taken into account.
		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Physics.Abs(Vector3.Scale(size, transform.lossyScale))); }
		}
	}

	public class Collider2D : Behaviour
	{
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center = Vector2.zero;
		public Vector2 size = new Vector2(1f, 1f);

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Physics.Abs(Vector3.Scale(new Vector3(size.x, size.y, 0f), transform.lossyScale));
				return new Bounds(transform.TransformPoint(center), s);
			}
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity = Vector2.zero;
	}
}
