// Stand-in for the Unity engine's physics: colliders and a CharacterController that lands on box tops and enters triggers; nothing else is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, CollidedAbove = 2, CollidedBelow = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		// the world box (axis-aligned)
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1))));
				return b;
			}
		}
	}

	public class CharacterController : Collider
	{
		[NonSerialized] List<Collider> touching = new List<Collider>();
		public float height { get; set; } = 2;
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
		public bool isGrounded { get; internal set; }
		public CollisionFlags collisionFlags { get; internal set; }
		public override Bounds bounds { get { return new Bounds(transform.position + center, new Vector3(radius * 2, height, radius * 2)); } }

		// Moves the object. In the x-y plane the top face of each solid BoxCollider is a segment; when the
		// foot goes from on or above it to below it, the foot lands on it (the highest such face wins).
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 from = transform.position, to = from + motion;
			float foot = center.y - height / 2;
			float x0 = from.x + center.x, y0 = from.y + foot, x1 = to.x + center.x, y1 = to.y + foot;
			// a step up of the ground under a moving foot (a joint after a slope or a bridge) still counts as on it
			float tolerance = 0.05f + Mathf.Abs(x1 - x0) * 1.5f, best = float.NegativeInfinity;
			foreach (BoxCollider box in Others(false))
			{
				Vector3 c = box.center, s = box.size;
				Vector3 a = box.transform.TransformPoint(new Vector3(c.x - s.x / 2, c.y + s.y / 2, c.z));
				Vector3 b = box.transform.TransformPoint(new Vector3(c.x + s.x / 2, c.y + s.y / 2, c.z));
				if (a.x > b.x) { Vector3 t = a; a = b; b = t; }
				if (b.x - a.x < 1e-6f || x1 < a.x || x1 > b.x) continue;
				float slope = (b.y - a.y) / (b.x - a.x);
				// the line at the old x, taken within the segment so that joined segments carry the foot across
				float before = a.y + slope * (Mathf.Clamp(x0, a.x, b.x) - a.x), after = a.y + slope * (x1 - a.x);
				if (y0 >= before - tolerance && y1 <= after && after > best) best = after;
			}
			isGrounded = best > float.NegativeInfinity;
			if (isGrounded) to.y += best - y1;
			transform.position = to;
			collisionFlags = isGrounded ? CollisionFlags.CollidedBelow : CollisionFlags.None;

			Bounds me = bounds;
			var now = new List<Collider>();
			foreach (BoxCollider box in Others(true))
			{
				Bounds o = box.bounds;
				if (me.min.x < o.max.x && me.max.x > o.min.x && me.min.y < o.max.y && me.max.y > o.min.y) now.Add(box);
			}
			foreach (Collider box in now)
				if (!touching.Contains(box) && !box.destroyed) Engine.Send(box.gameObject, "OnTriggerEnter", this, SendMessageOptions.DontRequireReceiver);
			touching = now;
			return collisionFlags;
		}

		// the enabled BoxColliders of the other active scene objects, triggers or solid ones
		List<BoxCollider> Others(bool triggers)
		{
			var list = new List<BoxCollider>();
			foreach (GameObject g in Engine.Live())
				if (g != gameObject)
					foreach (Component c in g.components)
					{
						var box = c as BoxCollider;
						if (box != null && !box.destroyed && box.enabled && box.isTrigger == triggers) list.Add(box);
					}
			return list;
		}
	}
}
