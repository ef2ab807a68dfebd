// Stand-in for the Unity engine's physics. No rigid-body dynamics: colliders give world-space
// bounding boxes, triggers fire OnTriggerEnter/Stay/Exit from overlapping boxes each frame, and
// raycasts and sweeps hit those boxes. CharacterController.Move moves and stands on what is below.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class PhysicMaterial : Object { }

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public PhysicMaterial material { get; set; }

		public Bounds bounds { get { return WorldBox(LocalBox()); } }

		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.one); }

		internal Bounds WorldBox(Bounds local)
		{
			Vector3 e = local.size * 0.5f;
			Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(local.center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}

		internal bool Active { get { return m_Enabled && !m_Destroyed && m_GameObject.live; } }

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Bounds LocalBox() { return new Bounds(m_Center, m_Size); }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] internal Vector3 center;
		[SerializeField] internal float radius = 0.5f;
		internal override Bounds LocalBox() { return new Bounds(center, Vector3.one * radius * 2f); }
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] internal Vector3 center;
		[SerializeField] internal float radius = 0.5f, height = 2f;
		/// <summary>
		/// The capsule always stands along the local Y axis here. Unity's CapsuleCollider also has
		/// a direction that can lay it along X or Z.
		/// </summary>
		internal override Bounds LocalBox() { return new Bounds(center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
	}

	public class Mesh : Object
	{
		[SerializeField] Bounds m_Bounds = new Bounds(Vector3.zero, Vector3.one);
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		/// <summary>
		/// Both properties share one mesh here. Unity's mesh getter makes and keeps a copy of the
		/// shared mesh on first access.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class MeshCollider : Collider
	{
		[SerializeField] Mesh m_Mesh;
		public bool convex { get; set; }
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		internal override Bounds LocalBox() { return m_Mesh != null ? m_Mesh.bounds : base.LocalBox(); }
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedAbove = 2, CollidedBelow = 4 }

	public class CharacterController : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] internal float height = 2f;
		bool m_Grounded;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public bool isGrounded { get { return m_Grounded; } }

		internal override Bounds LocalBox() { return new Bounds(m_Center, new Vector3(m_Radius * 2f, Math.Max(height, m_Radius * 2f), m_Radius * 2f)); }

		/// <summary>Moves by motion; a solid collider under the feet stops a downward move and grounds it.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			transform.position += motion;
			m_Grounded = false;
			Bounds me = bounds;
			float bottom = me.min.y;
			foreach (Collider c in Physics.Solids(this))
			{
				Bounds b = c.bounds;
				bool overXZ = me.min.x <= b.max.x && me.max.x >= b.min.x && me.min.z <= b.max.z && me.max.z >= b.min.z;
				if (!overXZ || motion.y > 0f) continue;
				if (bottom <= b.max.y + 0.01f && bottom >= b.max.y - Math.Max(0.5f, -motion.y + 0.01f))
				{
					transform.position += new Vector3(0f, b.max.y - bottom, 0f);
					m_Grounded = true;
					bottom = b.max.y;
				}
			}
			return m_Grounded ? CollisionFlags.CollidedBelow : CollisionFlags.None;
		}
	}

	public class Rigidbody : Component
	{
		public float mass { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
		/// <summary>
		/// The body is empty, so nothing moves. Unity applies the force to a non-kinematic
		/// Rigidbody in range.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { }
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal float m_Distance;
		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public class Physics
	{
		internal static readonly HashSet<long> s_Ignored = new HashSet<long>();
		internal static readonly HashSet<long> s_Overlaps = new HashSet<long>();
		static readonly Dictionary<long, Collider[]> s_Pairs = new Dictionary<long, Collider[]>();

		static long Key(Collider a, Collider b)
		{
			int x = Math.Min(a.m_InstanceID, b.m_InstanceID), y = Math.Max(a.m_InstanceID, b.m_InstanceID);
			return ((long)x << 32) | (uint)y;
		}

		static List<Collider> All() { return Object.FindObjectsOfType<Collider>().Where(c => c.Active).ToList(); }

		internal static IEnumerable<Collider> Solids(Collider except)
		{
			return All().Where(c => c != except && !c.isTrigger && !s_Ignored.Contains(Key(c, except)));
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) s_Ignored.Add(Key(collider1, collider2));
			else s_Ignored.Remove(Key(collider1, collider2));
		}

		/// <summary>Sends the trigger messages for this frame from overlapping boxes.</summary>
		internal static void Simulate()
		{
			List<Collider> all = All();
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// A pair reports as soon as one side is a trigger and the two sit on different
					// objects; no Rigidbody is needed. Unity sends trigger messages only when at
					// least one of the two has a Rigidbody or is a CharacterController.
					// OnCollision messages are never sent here.
					if (!(a.isTrigger || b.isTrigger) || a.m_GameObject == b.m_GameObject) continue;
					long k = Key(a, b);
					if (s_Ignored.Contains(k) || !a.bounds.Intersects(b.bounds)) continue;
					now.Add(k);
					s_Pairs[k] = new[] { a, b };
				}
			foreach (long k in now)
			{
				Collider[] p = s_Pairs[k];
				string msg = s_Overlaps.Contains(k) ? "OnTriggerStay" : "OnTriggerEnter";
				Tell(p[0], p[1], msg);
			}
			foreach (long k in s_Overlaps.Where(k => !now.Contains(k)).ToList())
			{
				Collider[] p = s_Pairs[k];
				if (p[0].Active && p[1].Active) Tell(p[0], p[1], "OnTriggerExit");
				s_Pairs.Remove(k);
			}
			s_Overlaps.Clear();
			s_Overlaps.UnionWith(now);
		}

		static void Tell(Collider a, Collider b, string msg)
		{
			if (a.Active && b.Active) Messages.Send(a.m_GameObject, msg, b, true, SendMessageOptions.DontRequireReceiver);
			if (a.Active && b.Active) Messages.Send(b.m_GameObject, msg, a, true, SendMessageOptions.DontRequireReceiver);
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
		{
			Vector3 dir = direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.m_GameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				b.size += Vector3.one * radius * 2f;
				float d;
				// A sphere touches the box at the box's point nearest to its centre.
				if (b.IntersectRay(origin, dir, out d) && d <= maxDistance)
					hits.Add(new RaycastHit { m_Collider = c, m_Distance = d, m_Point = c.bounds.ClosestPoint(origin + dir * d) });
			}
			return hits.OrderBy(h => h.m_Distance).ToList();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask).Count > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = Cast(origin, direction, radius, maxDistance, layerMask);
			hitInfo = hits.FirstOrDefault();
			return hits.Count > 0;
		}

		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layermask)
		{
			// The capsule is swept as spheres from both ends and its middle.
			return Cast(point1, direction, radius, maxDistance, layermask)
				.Concat(Cast(point2, direction, radius, maxDistance, layermask))
				.Concat(Cast((point1 + point2) * 0.5f, direction, radius, maxDistance, layermask))
				.GroupBy(h => h.m_Collider).Select(g => g.OrderBy(h => h.m_Distance).First()).ToArray();
		}
	}
}
