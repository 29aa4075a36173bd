using UnityEngine;

/// <summary>
/// ソーティングレイヤー名を入れる string フィールドの印
/// </summary>
public class SortingLayerAttribute : PropertyAttribute
{
}
