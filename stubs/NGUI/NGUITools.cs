// Stand-in for NGUI: NGUITools (adding and destroying children, finding components and cameras).
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab (or a new empty object) placed at the parent's origin on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab == null ? new GameObject() : (GameObject)Object.Instantiate(prefab);
		if (parent != null) {
			Transform t = go.transform;
			t.SetParent(parent.transform, false);
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T existing = FindExisting<T>(go);
		return existing != null ? existing : go.AddComponent<T>();
	}

	// The component the object already carries (a placeholder does not make one up).
	internal static T FindExisting<T>(GameObject go)
	{
		T[] found = go.GetComponents<T>();
		return found.Length > 0 ? found[0] : default(T);
	}

	// Takes the object out of its parent at once, then destroys it at the end of the frame.
	public static void Destroy(Object obj)
	{
		if (obj == null) {
			return;
		}
		GameObject go = obj as GameObject;
		if (go != null) {
			go.transform.SetParent(null, false);
		}
		Object.Destroy(obj);
	}

	public static void DestroyChildren(this Transform t)
	{
		if (t == null) {
			return;
		}
		while (t.childCount > 0) {
			Destroy(t.GetChild(0).gameObject);
		}
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go == null ? null : go.transform; t != null; t = t.parent) {
			T c = FindExisting<T>(t.gameObject);
			if (c != null) {
				return c;
			}
		}
		return null;
	}

	public static void SetChildLayer(Transform t, int layer)
	{
		for (int i = 0; i < t.childCount; i++) {
			Transform child = t.GetChild(i);
			child.gameObject.layer = layer;
			SetChildLayer(child, layer);
		}
	}

	// The first enabled camera whose culling mask holds the layer.
	internal static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
			if (c.enabled && (c.cullingMask & mask) != 0) {
				return c;
			}
		}
		return null;
	}
}
