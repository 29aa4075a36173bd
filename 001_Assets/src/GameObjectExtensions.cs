using UnityEngine;

public static class GameObjectExtensions
{
    /// <summary>
    /// 自分自身が表示になっているか (activeSelf)
    /// </summary>
    public static bool GetActive(this GameObject gameObject)
    {
        return gameObject.activeSelf;
    }
}
