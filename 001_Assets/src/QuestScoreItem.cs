/*
 * Holds the name, value and point labels for one basic score bonus row.
 */
using UnityEngine;

/// <summary>
/// クエストスコアの項目
/// </summary>
public class QuestScoreItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel valueLabel;
    public UILabel pointLabel;
}
