using UnityEngine;

/// <summary>
/// 階層ごとレイヤーを変える拡張
/// </summary>
public static class TransformExtensions
{
    /// <summary>
    /// 自分と、自分と同じレイヤーだった子孫を layer にする (別のレイヤーに置いた子孫はそのまま)
    /// </summary>
    public static void ChangeLayerRecursively(this Transform transform, int layer)
    {
        ChangeLayer(transform, transform.gameObject.layer, layer, false);
    }

    /// <summary>
    /// 自分と子孫すべてを layer にする
    /// </summary>
    public static void ChangeLayerForceRecursively(this Transform transform, int layer)
    {
        ChangeLayer(transform, transform.gameObject.layer, layer, true);
    }

    static void ChangeLayer(Transform transform, int fromLayer, int layer, bool force)
    {
        if (!force && transform.gameObject.layer != fromLayer)
        {
            return;
        }
        transform.gameObject.layer = layer;
        for (int i = 0; i < transform.childCount; i++)
        {
            ChangeLayer(transform.GetChild(i), fromLayer, layer, force);
        }
    }
}
