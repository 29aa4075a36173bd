using UnityEngine;

/// <summary>
/// ページ内のタブの並び
/// </summary>
public class TabList : MonoBehaviour
{
}
