// Stand-in for UnityEngine: Camera, the projection between world, viewport and screen (nothing is rendered).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) {
					if (c.enabled && c.CompareTag("MainCamera")) {
						return c;
					}
				}
				return null;
			}
		}

		// Set only while a camera renders; nothing renders here.
		public static Camera current { get { return null; } }

		public Rect pixelRect {
			get {
				return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; } }

		// Half the view's height at distance 1 (perspective) or in world units (orthographic).
		float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * distance;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = HalfHeight(local.z);
			if (halfH == 0f) {
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / (halfH * aspect) * 0.5f + 0.5f, local.y / halfH * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfH * aspect, (position.y - 0.5f) * 2f * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(
				r.width != 0f ? (position.x - r.x) / r.width : 0f,
				r.height != 0f ? (position.y - r.y) / r.height : 0f,
				position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) {
				return new Ray(near, transform.rotation * Vector3.forward);
			}
			return new Ray(transform.position, near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
