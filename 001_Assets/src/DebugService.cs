using UnityEngine;

/// <summary>
/// 開発ビルドでだけアプリに付けるデバッグ機能の置き場
/// </summary>
public class DebugService : MonoBehaviour
{
}
