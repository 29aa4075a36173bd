/*
 * Provides two lazy singleton bases. Singleton<T> builds a plain T with new() on first access and
 * caches it. SingletonMonoBehaviour<T> reuses its cached component, then searches the scene for
 * one. If none is found, it creates a GameObject named after T, adds the component, and moves the
 * object into the scene named by SceneName if that scene is loaded. OnDestroy and
 * OnApplicationQuit clear the cache, so the next access searches again.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using System;

/// <summary>
/// 通常のシングルトンクラス
/// </summary>
public class Singleton<T> where T : class, new() {
    protected Singleton() {
    }

    /// <summary>
    /// Static per closed generic type, so each T has its own cached instance. It is protected, so
    /// subclasses can read or replace it.
    /// </summary>
    protected static T instance;

    public static T Instance {
        get {
            if( instance == null ) {
                instance = new T();
            }
            return instance;
        }
    }
}

/// <summary>
/// MonoBehaviourからのシングルトンクラス基底
/// </summary>
public abstract class SingletonMonoBehaviourBase : MonoBehaviour {
    /// <summary>
    /// 破棄のタイミングで移動するシーン名
    /// </summary>
    virtual public string SceneName {
        get {
            return null;
        }
    }
}

/// <summary>
/// MonoBehaviourからのシングルトンクラス
/// AddComponentを行ったタイミングで生成される
/// 所定のタイミングおよび、破棄されたタイミングで破棄
/// </summary>
public class SingletonMonoBehaviour<T> : SingletonMonoBehaviourBase where T : SingletonMonoBehaviourBase {
    /// <summary>
    /// インスタンス
    /// </summary>
    private static T instance;

    /// <summary>
    /// プロパティ
    /// </summary>
    public static T Instance {
        get {
            if( SingletonMonoBehaviour<T>.instance != null ) {
                return SingletonMonoBehaviour<T>.instance;
            }
            SingletonMonoBehaviour<T>.instance = GameObject.FindObjectOfType<T>();
            if( SingletonMonoBehaviour<T>.instance == null ) {
                GameObject obj = new GameObject( typeof( T ).Name );
                SingletonMonoBehaviour<T>.instance = obj.AddComponent<T>();
                // The base SceneName returns null, so the object stays in the active scene unless
                // a subclass overrides it.
                var sceneName = SingletonMonoBehaviour<T>.instance.SceneName;
                if( !System.String.IsNullOrEmpty( sceneName ) ) {
                    var scene = SceneManager.GetSceneByName( sceneName );
                    // A scene that exists but is not loaded is skipped, and the object stays in
                    // the active scene.
                    if( scene.isLoaded ) {
                        SceneManager.MoveGameObjectToScene( obj, scene );
                    }
                }
        }
            return SingletonMonoBehaviour<T>.instance;
        }
    }

    public static void InstanceWith( Action<T> action ) {
        if( SingletonMonoBehaviour<T>.instance != null ) {
            // Runs the action only when an instance is already cached. Unlike Instance, it never
            // searches for or creates one.
            action( SingletonMonoBehaviour<T>.instance );
        }
    }

    virtual protected void OnDestroy() {
        if( SingletonMonoBehaviour<T>.instance != null ) {
            // Clearing the shared static makes the next Instance access run FindObjectOfType or
            // create a new object.
            SingletonMonoBehaviour<T>.instance = null;
        }
    }
    
    private void OnApplicationQuit() {
        OnDestroy();
    }
}
