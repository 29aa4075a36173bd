/*
 * Shows an event context's gacha lineup as a scrollable table, with one row per category. Callers
 * create the page with CreatePage and then call Prepare with the context. PrepareOnce hooks three
 * base-page events: the lineup's asset bundles are queued for fetching, the rows are rebuilt on
 * every activation, and the event background and BGM start after the slide-in. The rows are held
 * in itemList, and Clear destroys them before each rebuild.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using API;

public class DeliveryEventGachaDetailListPage : EventPageBase
{
	/// <summary>Scroll view.</summary>
	[SerializeField]
	private UIScrollView scrollView;

	/// <summary>Table.</summary>
	[SerializeField]
	private UITable table;

	/// <summary>Item prefab.</summary>
	[SerializeField]
	private GameObject itemPrefab;

	public EventContext Context { get; private set; }
	private List<ScrollViewItem> itemList;
	public List<ScrollViewItem> ItemList { get { return this.itemList; } }

	/// <summary>Page を作成します。</summary>
	public static DeliveryEventGachaDetailListPage CreatePage(GameObject parentObject)
	{
		var anchor = new Anchor(0, 0, 0, 0);
		var newObject = Page.PreparePrefab("Event/Prefabs", "DeliveryEventGachaDetailListPanel", parentObject, anchor, false);
		return newObject.GetComponent<DeliveryEventGachaDetailListPage>();
	}

	public void Prepare(EventContext context)
	{
		// The context is stored before the parameterless Prepare because every handler registered
		// in PrepareOnce reads Context.
		this.Context = context;
		this.Prepare();
	}

	protected override void PrepareOnce()
	{
		this.UseHeader(Page.HeaderPosition.Hidden);

		this.PrepareCache();
		this.PreparePart();

		this.OnWillFetchResourceAsObservable().Subscribe(_ =>
		{
			// The item type id is cast straight to ItemType, so the lineup ids must match that
			// enum's values.
			foreach (var item in Context.DeliveryGachaLineupList)
			{
				Item.WillFetchAssetBundle((ItemType)item.ItemTypeId, item.ChildMasterId, item.Params);
			}
		});

		this.OnActivateAsObservable().Subscribe(_ =>
		{
			this.PrepareList();
		});

		this.OnSlideInAllAsObservable().Subscribe(_ =>
		{
			this.UseEventBackground(this.Context.ChapterId);
			this.UseEventBgm(this.Context.ChapterId);
		});
	}

	/// <summary>PreparePart.</summary>
	protected void PreparePart()
	{
		var scrollView = this.transform.Find("Tween/Scroll View").gameObject;
		// Adds the scroll view as a tween part between x 1000 and x 0 at y -80. Both points are
		// given in the page's local space and converted to world space.
		this.AddPart(scrollView, this.transform.TransformPoint(new Vector3(1000, -80, 0)), this.transform.TransformPoint(new Vector3(0, -80, 0)));
	}

	/// <summary>キャッシュの生成.</summary>
	protected void PrepareCache()
	{
	}

	/// <summary>Prepare List.</summary>
	protected void PrepareList()
	{
		this.Clear();

		// Groups keep the order in which each CategoryId first appears, and every row is named by
		// its category id. For example, entries with categories 2, 1, 2 give row "2" holding two
		// entries sorted by SortOrder, then row "1".
		this.itemList = new List<ScrollViewItem>();
		var groups = from item in this.Context.DeliveryGachaLineupList
					 group item by item.CategoryId;
		foreach(var group in groups)
		{
			var sampleItem = this.CreateListItem(group.Key);
			var list = from group2 in @group
					   select group2;
			var sortByList = list.OrderBy(lineup => lineup.SortOrder).ToList();
			sampleItem.Prepare(sortByList);
			this.itemList.Add(sampleItem);
		}

		// The table is laid out only after all rows exist, and the scroll view then returns to its
		// start position.
		this.table.enabled = true;
		this.table.keepWithinPanel = true;
		this.table.Reposition();
		this.scrollView.ResetPosition();
	}

	public void Clear()
	{
		// itemList is null before the first PrepareList and after an earlier Clear; in that case
		// nothing is destroyed.
		if(this.itemList != null)
		{
			foreach (var item in this.itemList)
			{
				GameObject.Destroy(item.gameObject);
			}
			this.itemList.Clear();
			this.itemList = null;
		}
	}

	/// <summary>
	/// 行生成.
	/// </summary>
	/// <returns>The list item.</returns>
	/// <param name="index">Index.</param>
	private DeliveryEventGachaDetailListItem CreateListItem(int index)
	{
		// AddChild places the row under the table so the table positions it. The prefab needs a
		// DeliveryEventGachaDetailListItem component, or GetComponent returns null.
		var newObject = NGUITools.AddChild(this.table.gameObject, this.itemPrefab);
		newObject.name = index.ToString();

		return newObject.GetComponent<DeliveryEventGachaDetailListItem>();
	}
}
