/*
 * Holds the name and point labels for one special bonus row.
 */
using UnityEngine;

/// <summary>
/// クエストスコア特別加点
/// </summary>
public class QuestScoreSpecialBonusItem : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel pointLabel;
}
