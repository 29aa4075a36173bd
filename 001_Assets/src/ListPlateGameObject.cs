using UnityEngine;

/// <summary>
/// 一覧の行(プレート)を作る
/// </summary>
public static class ListPlateGameObject
{
    /// <summary>
    /// prefabを複製してparentの子にし、offsetの位置に置く
    /// </summary>
    public static GameObject Instantiate(GameObject prefab, GameObject parent, Vector3 offset)
    {
        var plate = NGUITools.AddChild(parent, prefab);
        plate.transform.localPosition = offset;
        return plate;
    }
}
