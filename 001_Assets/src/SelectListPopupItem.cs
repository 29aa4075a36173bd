using UnityEngine;

/// <summary>
/// 選択リストのポップアップに並ぶ項目
/// </summary>
public class SelectListPopupItem : MonoBehaviour {
}
