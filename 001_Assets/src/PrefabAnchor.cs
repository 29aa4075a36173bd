/*
 * Lazily creates one instance of a prefab as a child of this object. The instance is reset to zero
 * local position, identity rotation and unit scale, renamed after the prefab, put on this object's
 * layer, and every UIWidget in it has depth added to its own depth. GetInstanceObject caches the
 * instance, so later calls return the same one, and Awake creates it early unless
 * instantiateOnAwake is off.
 */
using UnityEngine;

public class PrefabAnchor : MonoBehaviour {
    [SerializeField]
    private GameObject prefab;

    [SerializeField]
    private int depth;

    private GameObject instanceObject;

    [SerializeField]
    private bool instantiateOnAwake = true;

    void Awake() {
        if (instantiateOnAwake)
        {
            GetInstanceObject();
        }
    }

    public T GetInstance<T>() {
		var go = GetInstanceObject();
        return go.GetComponent<T>();
	}

	public GameObject GetInstanceObject() {
		// Unity's == null is also true once the instance has been destroyed, so a destroyed
		// instance is created again on the next call.
		if (instanceObject == null) {
			instanceObject = InstantiatePrefabObject();
		}
		return instanceObject;
	}

	GameObject InstantiatePrefabObject() {
        var go = GameObject.Instantiate(prefab) as GameObject;
        
        var t = go.transform;
        t.SetParent(transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;

        go.name = prefab.name;
        go.layer = gameObject.layer;

        ApplyWidgetDepth(go);
        return go;
    }

    void ApplyWidgetDepth(GameObject go) {
        var widgets = go.GetComponentsInChildren<UIWidget>(true);
        foreach (var widget in widgets)
        {
            // The offset is added to each widget's own depth, inactive children included; for
            // example, depth 10 turns widgets at 0 and 2 into 10 and 12.
            widget.depth = depth + widget.depth;
        }
    }
}
