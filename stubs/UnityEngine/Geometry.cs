// Stand-in for UnityEngine: Rect, Bounds, Ray and RaycastHit value types.
using System;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float xMinValue;
		float yMinValue;
		float widthValue;
		float heightValue;

		public Rect(float x, float y, float width, float height)
		{
			xMinValue = x;
			yMinValue = y;
			widthValue = width;
			heightValue = height;
		}

		public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax)
		{
			return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
		}

		public float x { get { return xMinValue; } set { xMinValue = value; } }
		public float y { get { return yMinValue; } set { yMinValue = value; } }
		public float width { get { return widthValue; } set { widthValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }
		public float xMin { get { return xMinValue; } }
		public float yMin { get { return yMinValue; } }
		public float xMax { get { return xMinValue + widthValue; } }
		public float yMax { get { return yMinValue + heightValue; } }
		public float left { get { return xMinValue; } }
		public float right { get { return xMinValue + widthValue; } }
		public float top { get { return yMinValue; } }
		public float bottom { get { return yMinValue + heightValue; } }
		public Vector2 position { get { return new Vector2(xMinValue, yMinValue); } }
		public Vector2 size { get { return new Vector2(widthValue, heightValue); } }
		public Vector2 center { get { return new Vector2(xMinValue + widthValue / 2f, yMinValue + heightValue / 2f); } }

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public static bool operator ==(Rect a, Rect b) { return a.Equals(b); }
		public static bool operator !=(Rect a, Rect b) { return !a.Equals(b); }

		public bool Equals(Rect other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && width.Equals(other.width) && height.Equals(other.height);
		}
		public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 centerValue;
		Vector3 extentsValue;

		public Bounds(Vector3 center, Vector3 size)
		{
			centerValue = center;
			extentsValue = size * 0.5f;
		}

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public Vector3 extents { get { return extentsValue; } set { extentsValue = value; } }
		public Vector3 size { get { return extentsValue * 2f; } set { extentsValue = value * 0.5f; } }
		public Vector3 min { get { return centerValue - extentsValue; } }
		public Vector3 max { get { return centerValue + extentsValue; } }

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		// Distance along the ray to the box, or false when the ray misses it.
		public bool IntersectRay(Ray ray, out float distance)
		{
			Vector3 lo = min;
			Vector3 hi = max;
			Vector3 o = ray.origin;
			Vector3 d = ray.direction;
			double tNear = double.NegativeInfinity;
			double tFar = double.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-12) {
					if (o[i] < lo[i] || o[i] > hi[i]) {
						distance = 0f;
						return false;
					}
					continue;
				}
				double t1 = (lo[i] - o[i]) / d[i];
				double t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2) {
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				tNear = Math.Max(tNear, t1);
				tFar = Math.Min(tFar, t2);
			}
			if (tNear > tFar || tFar < 0) {
				distance = 0f;
				return false;
			}
			distance = (float)Math.Max(tNear, 0);
			return true;
		}

		public static bool operator ==(Bounds a, Bounds b) { return a.center == b.center && a.extents == b.extents; }
		public static bool operator !=(Bounds a, Bounds b) { return !(a == b); }

		public bool Equals(Bounds other) { return centerValue.Equals(other.centerValue) && extentsValue.Equals(other.extentsValue); }
		public override bool Equals(object other) { return other is Bounds && Equals((Bounds)other); }
		public override int GetHashCode() { return centerValue.GetHashCode() ^ (extentsValue.GetHashCode() << 2); }
		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", centerValue, extentsValue); }
	}

	public struct Ray
	{
		Vector3 originValue;
		Vector3 directionValue;

		public Ray(Vector3 origin, Vector3 direction)
		{
			originValue = origin;
			directionValue = direction.normalized;
		}

		public Vector3 origin { get { return originValue; } set { originValue = value; } }
		public Vector3 direction { get { return directionValue; } set { directionValue = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return originValue + directionValue * distance;
		}

		public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", originValue, directionValue); }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}
