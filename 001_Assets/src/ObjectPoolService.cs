/*
 * Pools instances of prefabs so they can be reused instead of destroyed. ObjectPoolService keeps
 * one PoolObject per prefab, keyed by instance ID. Each PoolObject instantiates copies under
 * itself and tags them with an ObjectPoolHandler that records its owner and whether it is in use.
 * Spawning reuses the first idle handler or creates one within the limit, and Despawn or
 * ReleaseGameObject hands it back. Pools carry the service Level from when they were created, so
 * AddLayer and ReleaseLayer can destroy every pool opened in one layer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniLinq;

/// <summary>
/// Added to every pooled instance. IsActive is the pool's in-use flag, separate from
/// GameObject.activeSelf.
/// </summary>
public class ObjectPoolHandler : MonoBehaviour {
  public ObjectPoolService.PoolObject spawner;

  public bool IsActive { get; set; }

  public void SetSpawner(ObjectPoolService.PoolObject spawner) {
    this.spawner = spawner;
  }

  public void Despawn() {
    this.spawner.Despawn(this);
  }

  /// <summary>
  /// Marks the handler as in use, so Spawn never picks a destroyed instance still listed in its
  /// pool.
  /// </summary>
  void OnDestroy() {
    this.spawner = null;
    this.IsActive = true;
  }

  public virtual void OnSpawn() {
  }

  public virtual void OnDespawn() {
  }
}

/// <summary>
/// Object pool for game.
/// </summary>
public class ObjectPoolService : SingletonMonoBehaviour<ObjectPoolService> {
  [Serializable]
  public class PoolObject : MonoBehaviour {
    ObjectPoolService service;

    public GameObject prefab;
    public int limitAmount;

    /// <summary>
    /// hierarchy level.
    /// </summary>
    public int level = 1;

    public int preloadAmount = 1;

    public List<ObjectPoolHandler> objectList;

    /// <summary>
    /// A limitAmount of 0 means no cap on instances.
    /// </summary>
    bool IsUnlimited { get { return this.limitAmount == 0; } }

    public static PoolObject Create(ObjectPoolService service, GameObject prefab, int level) {
      var go = new GameObject("PoolObject");
      go.transform.SetParent(service.transform, false);
      var instance = go.AddComponent<PoolObject>();
      instance.service = service;
      instance.prefab = prefab;
      instance.level = level;

      if (instance.IsUnlimited) {
        instance.objectList = new List<ObjectPoolHandler>();
      } else {
        instance.objectList = new List<ObjectPoolHandler>(instance.limitAmount);
      }

      return instance;
    }

    /// <summary>
    /// Tops the pool up to preloadAmount idle, deactivated instances. A pool already that large is
    /// left alone.
    /// </summary>
    public void Preload() {
      if (this.preloadAmount <= this.objectList.Count) {
        return;
      }

      for (var i = this.objectList.Count; i < this.preloadAmount; ++i) {
        this.CreatePoolHandler().gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Returns null when every instance is in use and the cap is reached, for example limitAmount 2
    /// with two active handlers. The object is returned without being activated; the overloads
    /// below activate it.
    /// </summary>
    public GameObject Spawn() {
      var handler = this.objectList.FirstOrDefault(h => !h.IsActive);
      if (handler == null) {
        if (this.IsUnlimited || this.objectList.Count < this.limitAmount) {
          handler = this.CreatePoolHandler();
        }
      }
      if (handler != null) {
        handler.IsActive = true;
        handler.OnSpawn();
        return handler.gameObject;
      }
      return null;
    }

    public GameObject Spawn(Transform parent) {
      var go = this.Spawn();
      if (go == null) {
        return null;
      }
      go.transform.SetParent(parent);
      go.SetActive(true);
      return go;
    }

    /// <summary>
    /// When local is false the object is placed in world space. Its scale is reset to one either
    /// way.
    /// </summary>
    public GameObject Spawn(Transform parent, Vector3 position, bool local = true) {
      var go = this.Spawn();
      if (go == null) {
        return null;
      }
      var t = go.transform;
      t.parent = parent;
      t.localScale = Vector3.one;
      if (local) {
        t.localPosition = position;
      } else {
        t.position = position;
      }
      go.SetActive(true);
      return go;
    }

    /// <summary>
    /// returns to pool.
    /// </summary>
    public void Despawn(ObjectPoolHandler handler) {
      // Only handlers created by this pool are accepted. Any other handler is logged and left
      // untouched.
      if (!this.objectList.Contains(handler)) {
        Debug.LogError("Despawn unmanaged object");
        return;
      }
      handler.IsActive = false;
      handler.gameObject.SetActive(false);
      // Moves the idle instance under the pool, so destroying its former parent does not destroy
      // it.
      handler.gameObject.transform.parent = this.transform;
    }

    /// <summary>
    /// destroy all spawned objects.
    /// </summary>
    public void Destroy() {
      // Object.Destroy is deferred to the end of the frame, so the instances still exist briefly
      // after the list is cleared.
      foreach (var handler in this.objectList) {
        Destroy(handler.gameObject);
      }
      this.service = null;
      this.prefab = null;
      this.objectList.Clear();
    }

    ObjectPoolHandler CreatePoolHandler() {
      var go = Instantiate(this.prefab);
      go.transform.SetParent(this.transform);
      var instance = NGUITools.AddMissingComponent<ObjectPoolHandler>(go);
      instance.SetSpawner(this);
      this.objectList.Add(instance);
      return instance;
    }
  }

  /// <summary>
  /// Keyed by prefab GetInstanceID, with one pool per prefab.
  /// </summary>
  Dictionary<int, PoolObject> poolObjectMap = new Dictionary<int, PoolObject>();

  /// <summary>
  /// Starts at 0, and Clear resets it to 0.
  /// </summary>
  public int Level { get; private set; }

  public PoolObject LoadFromResource(string path) {
    var asset = Resources.Load<GameObject>(path);
    var assetId = asset.GetInstanceID();
    // Resources.Load returns the same asset object for the same path, so repeat loads find the
    // existing pool.
    if (this.poolObjectMap.ContainsKey(assetId)) {
      return this.poolObjectMap[assetId];
    }
    var instance = PoolObject.Create(this, asset, this.Level);
    this.poolObjectMap.Add(asset.GetInstanceID(), instance);
    return instance;
  }

  /// <summary>
  /// Gets the game object from the specified prefab.
  /// </summary>
  public GameObject GetGameObject(GameObject prefab) {
    var id = prefab.GetInstanceID();
    if (!this.poolObjectMap.ContainsKey(id)) {
      // The new pool is tagged with the current Level, which stays fixed for that pool.
      this.poolObjectMap.Add(id, PoolObject.Create(this, prefab, Level));
    }
    var poolObject = this.poolObjectMap[id];
    return poolObject.Spawn();
  }

  /// <summary>
  /// Gets the game object from the specified prefab, parent.
  /// </summary>
  public GameObject GetGameObject(GameObject prefab, Transform parent) {
    var instance = this.GetGameObject(prefab);
    if (instance == null) {
      return null;
    }
    instance.transform.parent = parent;
    instance.transform.localScale = Vector3.one;
    instance.SetActive(true);
    return instance;
  }

  /// <summary>
  /// Gets the game object from the specified prefab, parent and position.
  /// </summary>
  public GameObject GetGameObject(GameObject prefab, Transform parent, Vector3 position) {
    // This overload always positions in world space.
    return this.GetGameObject(prefab, parent, position, false);
  }

  /// <summary>
  /// Gets the game object from the specified prefab, parent, position and local position flag.
  /// </summary>
  public GameObject GetGameObject(GameObject prefab, Transform parent, Vector3 position, bool local) {
    var instance = this.GetGameObject(prefab, parent);
    if (local) {
      instance.transform.localPosition = position;
    } else {
      instance.transform.position = position;
    }

    return instance;
  }

  /// <summary>
  /// Releases the game object to object pool.
  /// </summary>
  public void ReleaseGameObject(GameObject go) {
    // An object without a handler did not come from a pool, so it is destroyed instead.
    var handler = go.GetComponent<ObjectPoolHandler>();
    if (handler != null) {
      handler.Despawn();
    } else {
      Debug.LogError("Not pooled object");
      Destroy(go);
    }
  }

  public void ReleasePrefab(GameObject prefab) {
    var id = prefab.GetInstanceID();
    if (this.poolObjectMap.ContainsKey(id)) {
      var obj = this.poolObjectMap[id];
      this.poolObjectMap.Remove(id);

      // Destroys the instances, then destroys the pool's own GameObject immediately, then asks
      // Resources to unload assets nothing references any more.
      obj.Destroy();
      DestroyImmediate(obj.gameObject);

      Resources.UnloadUnusedAssets();
    }
  }

  public void Clear() {
    foreach (var obj in this.poolObjectMap.Values) {
      obj.Destroy();
      DestroyImmediate(obj.gameObject);
    }
    this.poolObjectMap.Clear();
    // After Clear, new pools start at level 0 again.
    this.Level = 0;
  }

  /// <summary>
  /// Adds the layer.
  /// </summary>
  /// <returns>The layer.</returns>
  public int AddLayer() {
    // Pools created after this call get the returned level. From Level 0, the first call returns
    // 1.
    ++this.Level;
    return this.Level;
  }

  /// <summary>
  /// Releases all objects which were generated in the same level.
  /// </summary>
  public void ReleaseLayer(int level) {
    // The keys are copied into an array first, because the loop removes entries from the
    // dictionary.
    var keys = this.poolObjectMap.Where(pair => pair.Value.level == level).Select(pair => pair.Key).ToArray();
    foreach (var key in keys) {
      var obj = this.poolObjectMap[key];
      obj.Destroy();
      DestroyImmediate(obj.gameObject);
      this.poolObjectMap.Remove(key);
    }
  }
}
