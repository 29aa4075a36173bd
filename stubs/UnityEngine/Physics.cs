// Stand-in for UnityEngine: colliders and Physics queries (no simulation; a scene raycast hits nothing).
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		[SerializeField]
		bool enabledValue = true;
		[SerializeField]
		bool isTriggerValue;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger { get { return isTriggerValue; } set { isTriggerValue = value; } }

		// The collider's shape in its own transform's space.
		protected abstract Bounds LocalBounds { get; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!enabledValue) {
				return false;
			}
			WorldFrame frame = WorldFrame.Of(transform);
			Vector3 localOrigin;
			Vector3 localEnd;
			if (!frame.ToLocal(ray.origin, out localOrigin) || !frame.ToLocal(ray.origin + ray.direction, out localEnd)) {
				return false;
			}
			// As in Unity, a ray that starts inside the collider does not hit it.
			Bounds local = LocalBounds;
			float localDistance;
			if (local.Contains(localOrigin) || !local.IntersectRay(new Ray(localOrigin, localEnd - localOrigin), out localDistance)) {
				return false;
			}
			Vector3 localHit = localOrigin + (localEnd - localOrigin).normalized * localDistance;
			Vector3 point = frame.ToWorld(localHit);
			float distance = Vector3.Distance(ray.origin, point);
			if (distance > maxDistance) {
				return false;
			}
			hitInfo.point = point;
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 centerValue;
		[SerializeField]
		Vector3 sizeValue = Vector3.one;

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public Vector3 size { get { return sizeValue; } set { sizeValue = value; } }

		protected override Bounds LocalBounds { get { return new Bounds(center, size); } }
	}

	public abstract class Collider2D : Behaviour
	{
		[SerializeField]
		Vector2 offsetValue;

		public Vector2 offset { get { return offsetValue; } set { offsetValue = value; } }

		protected abstract bool ContainsLocal(Vector2 localPoint);

		public bool OverlapPoint(Vector2 point)
		{
			WorldFrame frame = WorldFrame.Of(transform);
			Vector3 local;
			Vector3 world = new Vector3(point.x, point.y, transform.position.z);
			if (!frame.ToLocal(world, out local)) {
				return false;
			}
			return ContainsLocal(new Vector2(local.x, local.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField]
		Vector2 sizeValue = Vector2.one;

		public Vector2 size { get { return sizeValue; } set { sizeValue = value; } }

		protected override bool ContainsLocal(Vector2 p)
		{
			return Math.Abs(p.x - offset.x) <= size.x / 2f && Math.Abs(p.y - offset.y) <= size.y / 2f;
		}
	}

	public static class Physics
	{
		// There are no physics scenes here: nothing is hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}
	}

	// A transform's local-to-world mapping, read through TransformPoint.
	struct WorldFrame
	{
		Vector3 origin;
		Vector3 ax;
		Vector3 ay;
		Vector3 az;

		public static WorldFrame Of(Transform t)
		{
			WorldFrame f;
			f.origin = t.TransformPoint(Vector3.zero);
			f.ax = t.TransformPoint(Vector3.right) - f.origin;
			f.ay = t.TransformPoint(Vector3.up) - f.origin;
			f.az = t.TransformPoint(Vector3.forward) - f.origin;
			return f;
		}

		public Vector3 ToWorld(Vector3 local)
		{
			return origin + ax * local.x + ay * local.y + az * local.z;
		}

		// Solves ax*l.x + ay*l.y + az*l.z = world - origin; false when the frame is flat.
		public bool ToLocal(Vector3 world, out Vector3 local)
		{
			Vector3 d = world - origin;
			float det = Vector3.Dot(ax, Vector3.Cross(ay, az));
			if (Math.Abs(det) < 1e-12f) {
				local = Vector3.zero;
				return false;
			}
			local = new Vector3(
				Vector3.Dot(d, Vector3.Cross(ay, az)) / det,
				Vector3.Dot(ax, Vector3.Cross(d, az)) / det,
				Vector3.Dot(ax, Vector3.Cross(ay, d)) / det);
			return true;
		}
	}
}
