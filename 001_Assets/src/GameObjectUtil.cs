using UnityEngine;

/// <summary>
/// プレハブから子オブジェクトを作るためのユーティリティ
/// </summary>
public static class GameObjectUtil
{
    /// <summary>
    /// prefab を複製して parent の子にし、localPosition に置く
    /// </summary>
    /// <param name="isSameSize">true ならプレハブの大きさ (localScale) のまま、false なら等倍にする</param>
    /// <param name="isActive">作ったオブジェクトを表示にするか</param>
    public static GameObject AddChild(this GameObject prefab, Transform parent, Vector3 localPosition, bool isSameSize = false, bool isActive = true)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        Transform t = go.transform;
        t.SetParent(parent, false);
        t.localPosition = localPosition;
        t.localRotation = Quaternion.identity;
        t.localScale = isSameSize ? prefab.transform.localScale : Vector3.one;
        if (parent != null)
        {
            go.layer = parent.gameObject.layer;
        }
        go.SetActive(isActive);
        return go;
    }

    /// <summary>
    /// parent の子に prefab の複製を作る (NGUITools.AddChild と同じ)
    /// </summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        return NGUITools.AddChild(parent, prefab);
    }

    public static GameObject CreateGameObject(GameObject prefab, GameObject parent)
    {
        return NGUITools.AddChild(parent, prefab);
    }
}
