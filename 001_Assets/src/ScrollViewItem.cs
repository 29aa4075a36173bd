using UnityEngine;

/// <summary>
/// VariableScrollViewに並ぶ項目の基底
/// </summary>
public class ScrollViewItem : MonoBehaviour {
}
