/*
 * Fills one ranking-bonus row with a label for the rank band and a grid holding one cell per bonus
 * item in the range. Each cell is fitted to its content before the grid lays the cells out.
 */
using UnityEngine;

public class EventRankingBonusListItem : ScrollViewItem {
	[SerializeField]
	UILabel rankingRangeLabel;

	[SerializeField]
	UIGrid grid;

	[SerializeField]
	GameObject bonusItemPrefab;

	public void Prepare(RankingBonusRange bonusRange) {
		PrepareRangeLabel(bonusRange);

		var itemCount = bonusRange.bonusItemList.Count;
		for(int i = 0; i < itemCount; ++i) {
			var listItem = CreateListItem(i);
			var bonusItem = bonusRange.bonusItemList[i];

			// The flag is true only for the last cell: with 3 items, i = 2 satisfies 2 >= 3 - 1.
			listItem.PrepareSimple(bonusItem, i >= itemCount - 1);
		}
		Reposition();
	}

	public void Reposition() {
		// The true argument includes inactive children, so hidden cells are resized before the
		// grid layout as well.
		var listItems = GetComponentsInChildren<EnvelopContent>(true);
		foreach(var listItem in listItems) {
			listItem.Execute();
		}

		grid.Reposition();
	}

	EventBonusListItem CreateListItem(int index) {
		var go = NGUITools.AddChild(grid.gameObject, bonusItemPrefab);
		go.name = index.ToString();
		return go.GetComponent<EventBonusListItem>();
	}

	void PrepareRangeLabel(RankingBonusRange bonusRange) {
		// Percentile bands show only their upper percent; a band such as 5 to 5 shows a single
		// rank instead of a range.
		if(bonusRange.IsPercentile) {
			rankingRangeLabel.text = string.Format("{0}％", bonusRange.maxPercent);
		} else if(bonusRange.minBorderRank == bonusRange.maxBorderRank) {
			rankingRangeLabel.text = string.Format("{0}位", bonusRange.minBorderRank);
		} else {
			rankingRangeLabel.text = string.Format("{0}位〜{1}位", bonusRange.minBorderRank, bonusRange.maxBorderRank);
		}
	}
}
