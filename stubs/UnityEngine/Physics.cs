// Stand-in for Unity 4's 2D physics (UnityEngine): plain bodies, box colliders, triggers and raycasts.
// No solid collisions; mass 1; gravity 9.81 down.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		internal Vector2 velocity;
		bool sleeping;

		public float gravityScale { get; set; } = 1;
		public bool isKinematic { get; set; }

		// A force over one fixed step.
		public void AddForce(Vector2 force)
		{
			velocity = velocity + force * (float)Engine.frameTime;
			sleeping = false;
		}

		// Spins only: colliders stay upright.
		public void AddTorque(float torque) { }

		public void Sleep()
		{
			velocity = Vector2.zero;
			sleeping = true;
		}

		internal void Step(float dt)
		{
			if (isKinematic || sleeping) return;
			velocity.y -= 9.81f * gravityScale * dt;
			transform.position = new Vector3(transform.position.x + velocity.x * dt, transform.position.y + velocity.y * dt, transform.position.z);
		}
	}

	public class Collider2D : Component
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1, 1);

		internal bool Holds(float x, float y) => System.Math.Abs(x - transform.position.x) * 2 < size.x && System.Math.Abs(y - transform.position.y) * 2 < size.y;

		internal bool Overlaps(BoxCollider2D other)
		{
			return System.Math.Abs(other.transform.position.x - transform.position.x) * 2 < size.x + other.size.x
				&& System.Math.Abs(other.transform.position.y - transform.position.y) * 2 < size.y + other.size.y;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
	}

	public static class Physics2D
	{
		internal static readonly HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new HashSet<(BoxCollider2D, BoxCollider2D)>();

		static List<BoxCollider2D> Colliders()
		{
			var colliders = new List<BoxCollider2D>();
			foreach (var g in Engine.objects)
				foreach (var c in g.components)
					if (c is BoxCollider2D box && !g.isDestroyed) colliders.Add(box);
			return colliders;
		}

		// Every collider that holds the point, but those on layer 2 (Ignore Raycast).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders())
				if (c.gameObject.layer != 2 && c.Holds(origin.x, origin.y)) hits.Add(new RaycastHit2D { collider = c });
			return hits.ToArray();
		}

		// Moves the bodies, then sends OnTriggerEnter2D / OnTriggerExit2D to both sides of a pair that starts or stops overlapping.
		internal static void Step(float dt)
		{
			foreach (var g in Engine.objects)
				g.rigidbody2D?.Step(dt);
			var colliders = Colliders();
			var touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if ((colliders[i].isTrigger || colliders[j].isTrigger) && colliders[i].Overlaps(colliders[j]))
						touching.Add((colliders[i], colliders[j]));
			foreach (var pair in touching)
				if (!contacts.Contains(pair)) Send("OnTriggerEnter2D", pair);
			foreach (var pair in contacts)
				if (!touching.Contains(pair) && !pair.Item1.destroyed && !pair.Item2.destroyed) Send("OnTriggerExit2D", pair);
			contacts.Clear();
			contacts.UnionWith(touching);
		}

		static void Send(string message, (BoxCollider2D a, BoxCollider2D b) pair)
		{
			foreach (var c in pair.a.gameObject.components.ToArray())
				(c as MonoBehaviour)?.SendMessage(message, pair.b);
			foreach (var c in pair.b.gameObject.components.ToArray())
				(c as MonoBehaviour)?.SendMessage(message, pair.a);
		}
	}
}
