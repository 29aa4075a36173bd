/*
 * Builds one bonus row per ranking bonus range in the context, parents the rows under the table,
 * then lays out the table and resets the scroll view once every row exists. Initialize must run
 * before Prepare and WillFetchAssetBundles, since both read the context. Prepare clears earlier
 * rows first, so calling it again replaces rows instead of adding to them. Re-enabling the object
 * lays out rows that already exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventRankingBonusList : MonoBehaviour {
	EventContext Context { get; set; }
	[SerializeField]
	UIScrollView scrollView;

	[SerializeField]
	UITable table;

	[SerializeField]
	GameObject itemPrefab;

	/// <summary>
	/// Null before the first Prepare and after Clear; OnEnable and Clear check for null before
	/// touching rows.
	/// </summary>
	List<EventRankingBonusListItem> itemList;

	public List<EventRankingBonusListItem> ItemList {
		get {
			return itemList;
		}
	}

	public void Initialize(EventContext context) {
		Context = context;
	}

	public void Prepare() {
		Clear();

		itemList = new List<EventRankingBonusListItem>();

		var count = Context.RankingBonusRangeList.Count;
		for(int i = 0; i < count; ++i) {
			var bonusRange = Context.RankingBonusRangeList[i];
			var listItem = CreateListItem(i);
			listItem.Prepare(bonusRange);

			itemList.Add(listItem);
		}

		// Layout runs only after every row has been added and prepared, so the table works with
		// final row sizes; the scroll view is reset afterwards to start from the top.
		table.enabled = true;
		table.keepWithinPanel = true;
		table.Reposition();
		scrollView.ResetPosition();
	}

	public void Clear() {
		if(itemList != null) {
			foreach(var item in itemList) {
				Destroy(item.gameObject);
			}
			itemList.Clear();
			itemList = null;
		}
	}

	public void Teardown() {
		Clear();
		Context = null;
	}

	public void WillFetchAssetBundles() {
		// Flattens the item lists of all ranges so each bonus item is registered once per
		// occurrence.
		var bonusItemList = Context.RankingBonusRangeList.SelectMany(bonusRange => bonusRange.bonusItemList);

		var resourceService = ResourceService.Instance;
		foreach(var item in bonusItemList) {
			Item.WillFetchAssetBundle(item.ItemType, item.ChildMasterId, item.Params);
		}
	}

	void OnEnable() {
		if(itemList != null) {
			foreach(var item in itemList) {
				item.Reposition();
			}

			table.Reposition();
			scrollView.ResetPosition();
		}
	}

	EventRankingBonusListItem CreateListItem(int index) {
		var go = NGUITools.AddChild(table.gameObject, itemPrefab);
		// Rows are named by index, so the third range gives a child named "2".
		go.name = index.ToString();
		return go.GetComponent<EventRankingBonusListItem>();
	}
}
