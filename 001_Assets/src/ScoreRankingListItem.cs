/*
 * List item type for score rankings that adds no members to ScrollViewItem.
 */
using UnityEngine;

public class ScoreRankingListItem : ScrollViewItem {
}
