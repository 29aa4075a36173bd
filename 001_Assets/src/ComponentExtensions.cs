using UnityEngine;

/// <summary>
/// コンポーネントから子を探す・表示を切り替えるための拡張
/// </summary>
public static class ComponentExtensions
{
    /// <summary>
    /// path の子の T (子が無ければ null)
    /// </summary>
    public static T FindComponent<T>(this Component component, string path)
    {
        Transform child = component.transform.Find(path);
        return child == null ? default(T) : child.GetComponent<T>();
    }

    /// <summary>
    /// path の子の GameObject (子が無ければ null)
    /// </summary>
    public static GameObject FindGameObject(this Component component, string path)
    {
        Transform child = component.transform.Find(path);
        return child == null ? null : child.gameObject;
    }

    /// <summary>
    /// null のときは何もしない SetActive
    /// </summary>
    public static void SetActiveSafe(this Component component, bool active)
    {
        if (component == null)
        {
            return;
        }
        GameObject go = component.gameObject;
        if (go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    /// <summary>
    /// current が null なら自分の T を取ってくる
    /// </summary>
    public static T GetComponentIfNull<T>(this Component component, T current) where T : Component
    {
        return current != null ? current : component.GetComponent<T>();
    }
}
