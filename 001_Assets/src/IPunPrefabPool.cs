using UnityEngine;

/// <summary>
/// Classes implementing this interface can be used as a pool for instantiated prefabs.
/// </summary>
public interface IPunPrefabPool 
{
    /// <summary>
    /// This is a 3-part method.
    /// First this is called to get a prefab for Instantiation.
    /// Then PhotonView and PhotonViews are activated.
    /// Once active, this method is called to notify the instance that it was just instantiated - like "OnEnable" but for pooling.
    /// The reference to the PhotonView is already set when this method is called.
    /// </summary>
    /// <param name="prefabId">the id of the Prefab to spawn</param>
    /// <param name="position">initial world space position</param>
    /// <param name="rotation">initial world space rotation</param>
    /// <returns>A GameObject instance that is setup and ready to work with.</returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>
    /// This method is called if a GameObject was destroyed.
    /// The pool can cleanup and "reset" the GameObject instead of allowing it to be destroyed.
    /// </summary>
    /// <param name="gameObject">A GameObject that should be returned to the pool.</param>
    void Destroy(GameObject gameObject);
}
