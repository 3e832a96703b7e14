// Stands in for Unity's physics: colliders and rigidbodies whose world boxes are compared each fixed step to raise trigger and collision messages.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

		public Bounds bounds
		{
			get
			{
				var l = LocalBounds;
				var t = transform;
				Vector3 pos = t.position, scale = t.lossyScale;
				var rot = t.rotation;
				var b = new Bounds(pos + rot * Vector3.Scale(scale, l.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					var corner = l.center + Vector3.Scale(l.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
					b.Encapsulate(pos + rot * Vector3.Scale(scale, corner));
				}
				return b;
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBounds => new Bounds(center, size);
	}

	public class MeshCollider : Collider
	{
		public bool convex;
		internal override Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh is Mesh m && m ? m.bounds : base.LocalBounds;
	}

	public class Rigidbody : Component
	{
		public float mass = 1f, maxAngularVelocity = 7f;
		public bool isKinematic;
		public Vector3 angularVelocity;
		[System.NonSerialized] public Vector3 force;

		/// <summary>
		/// The mode is ignored and the vector is only summed into force, unlike Unity, which treats
		/// each ForceMode differently with respect to mass and time step and changes the body's
		/// velocity.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => this.force += force;

		/// <summary>
		/// Radius, distance and the upwards modifier are ignored here, so the full force always
		/// pushes away from the centre, whereas Unity weakens it with distance, applies nothing
		/// beyond the radius and tilts it by the modifier.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) =>
			AddForce((transform.position - explosionPosition).normalized * explosionForce, mode);

		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			var w = transform.rotation * torque;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration) w *= Time.fixedDeltaTime;
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) w /= mass;
			w += angularVelocity;
			angularVelocity = w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;
		}
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }
		public Collider collider { get; }
	}

	internal static class Physics
	{
		internal static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		internal static void Simulate()
		{
			var cols = new List<Collider>();
			foreach (var c in Engine.comps) if (c is Collider col && !col.destroyed && col.enabled && col.gameObject.activeInHierarchy) cols.Add(col);
			var boxes = cols.ConvertAll(c => c.bounds);
			var now = new HashSet<(int, int)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!boxes[i].Intersects(boxes[j])) continue;
					var ra = a.attachedRigidbody;
					if (ra is not null && ReferenceEquals(ra, b.attachedRigidbody)) continue;
					var key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
					now.Add(key);
					if (touching.Contains(key)) continue;
					var rb = b.attachedRigidbody;
					if ((a.isTrigger || b.isTrigger) && (ra is not null || rb is not null)) { Notify(a, "OnTriggerEnter", b); Notify(b, "OnTriggerEnter", a); }
					else if (!a.isTrigger && !b.isTrigger && (Dynamic(ra) || Dynamic(rb))) { Notify(a, "OnCollisionEnter", new Collision(b)); Notify(b, "OnCollisionEnter", new Collision(a)); }
				}
			touching = now;
		}

		static bool Dynamic(Rigidbody r) => r is not null && !r.isKinematic;

		static void Notify(Collider c, string message, object arg)
		{
			if (c.destroyed) return;
			var owners = new List<GameObject> { c.gameObject };
			if (c.attachedRigidbody is Rigidbody r && r.gameObject != c.gameObject) owners.Add(r.gameObject);
			foreach (var g in owners)
				foreach (var comp in g.components.ToArray())
					if (comp is MonoBehaviour b && !b.destroyed && b.awoken && g.activeInHierarchy) Engine.Send(b, message, arg);
		}
	}
}
