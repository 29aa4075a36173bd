using UnityEngine;

/// <summary>
/// 並んだアンカー（置き場所）の一覧. 派生クラスが各アンカーに中身を置く.
/// </summary>
public class AnchorList : MonoBehaviour
{
    [SerializeField]
    protected Transform[] anchors = new Transform[0];
}
