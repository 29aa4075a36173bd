/*
 * Instantiates the prefab under anchor i at most once per slot and caches each instance in an
 * array sized to anchors on first use.
 */
using UnityEngine;

public class PrefabAnchorList : AnchorList
{
    [SerializeField]
    GameObject prefab;

    protected GameObject[] prefabObjects;

    // 1度だけInstantiateして覚えておく版
    public GameObject InstantiatePrefabObject(int i)
    {
        if (prefabObjects == null)
        {
            // The array length is fixed at first use, so an index at or beyond that length throws.
            prefabObjects = new GameObject[anchors.Length];
        }

        // Unity's null check also matches a destroyed instance, so that slot is filled again.
        if (prefabObjects[i] != null)
        {
            return prefabObjects[i];
        }

        var gameObject = GameObject.Instantiate(prefab) as GameObject;
        gameObject.name = prefab.name;
        // Passing false keeps the prefab's local transform values relative to the anchor.
        gameObject.transform.SetParent(anchors[i], false);
        prefabObjects[i] = gameObject;

        return gameObject;
    }

    public T InstantiatePrefab<T>(int i)
    {
        var gameObject = InstantiatePrefabObject(i);
        return gameObject.GetComponent<T>();
    }

}
