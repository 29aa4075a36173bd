using UnityEngine;

/// <summary>
/// スクロールビューのポップアップに並ぶ項目
/// </summary>
public class ScrollViewPopupItem : MonoBehaviour {
}
