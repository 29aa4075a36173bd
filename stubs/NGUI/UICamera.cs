// Stand-in for NGUI: UICamera (event camera; the touch state is plain values, as no input device is read).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum EventType
	{
		World_3D,
		UI_3D,
		World_2D,
		UI_2D
	}

	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject pressed;
	}

	public static List<UICamera> list = new List<UICamera>();
	public static int currentTouchID = -100;
	public static MouseOrTouch currentTouch;
	public static Ray currentRay;
	public static Vector3 lastWorldPosition = Vector3.zero;
	public static GameObject genericEventHandler;
	public static GameObject fallThrough;

	public EventType eventType = EventType.UI_3D;

	public Camera cachedCamera {
		get { return GetComponent<Camera>(); }
	}

	void OnEnable()
	{
		if (!list.Contains(this)) {
			list.Add(this);
		}
	}

	void OnDisable()
	{
		list.Remove(this);
	}

	// True while a touch holds the object down.
	public static bool IsPressed(GameObject go)
	{
		return go != null && currentTouch != null && currentTouch.pressed == go;
	}
}
