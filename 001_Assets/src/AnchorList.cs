using UnityEngine;

/// <summary>
/// 部品を置く場所(アンカー)の並び
/// </summary>
public class AnchorList : MonoBehaviour
{
    [SerializeField]
    protected Transform[] anchors = new Transform[0];
}
