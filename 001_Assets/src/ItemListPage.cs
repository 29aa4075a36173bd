/// <summary>
/// Shows the user's items split into five tabbed category lists. A caller uses Create or Show, and
/// Prepare records which tab starts active. PrepareOnce hooks the page lifecycle in this order:
/// request item resources, build every category list, and on teardown save scroll positions and
/// destroy the rows. Each list, tab and saved scroll value is keyed by the same category number,
/// and that number is also the child name in the prefab. Tab clicks and direct item use both switch
/// tabs through OnTabClickCore.
/// </summary>
public class ItemListPage : ObservablePage
{
	public enum ItemCategory
	{
		Composite = 1,
		Evolution = 2,
		Awake = 3,
		Unlock = 4,
		Other = 5
	}

	/// <summary>
	/// Decides which list is active when the lists are built. OnTabClickCore overwrites it, so the
	/// next rebuild reopens the last tab shown.
	/// </summary>
	public ItemListPage.ItemCategory defaultCategory = ItemListPage.ItemCategory.Composite;

	/// <summary>
	/// Holds the scroll bar value saved at teardown for each category number, where zero means
	/// nothing to restore. PrepareOnce creates it with one entry per enum value, so indexing it by
	/// any map key succeeds.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, float> scrollPositions;

	/// <summary>
	/// Keys must equal the ItemCategory values and the child names under ItemList/List and
	/// ItemList/Tab, because they are formatted into transform paths.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ItemType>> itemCategoryMap = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ItemType>>
	{
		{ 1, new System.Collections.Generic.List<ItemType> { ItemType.UnitCompositeMaterial, ItemType.UnitSkillMaterial, ItemType.RegaliaCompositeMaterial } },
		{ 2, new System.Collections.Generic.List<ItemType> { ItemType.EvolutionMaterial, ItemType.RegaliaEvolutionMaterial } },
		{ 3, new System.Collections.Generic.List<ItemType> { ItemType.UnitExceedLimitItem } },
		{ 4, new System.Collections.Generic.List<ItemType> { ItemType.UnlockQuestItem } },
		{ 5, new System.Collections.Generic.List<ItemType> { ItemType.PlayerItem, ItemType.RegaliaUnlockItem, ItemType.GachaTicket, ItemType.UnlockStoryItem } }
	};

	public static ItemListPage Show()
	{
		return Show(ItemListPage.ItemCategory.Composite);
	}

	public static ItemListPage Create()
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, -193);
		UnityEngine.Transform pageTransform = Page.PreparePrefab("OtherMenu/Prefabs/Item", "ItemListPanel", Page.manager.L2Object, anchor, false);
		// Returns null if the prefab root lacks an ItemListPage component.
		ItemListPage page = pageTransform.GetComponent<ItemListPage>();
		return page;
	}

	public static ItemListPage Show(ItemListPage.ItemCategory defaultCategory)
	{
		ItemListPage page = Create();
		page.Prepare(defaultCategory);
		return page;
	}

	public void Prepare(ItemListPage.ItemCategory defaultCategory)
	{
		// Stored before Prepare runs, so any list building it triggers reads the requested tab.
		this.defaultCategory = defaultCategory;
		Prepare();
	}

	protected override void PrepareOnce()
	{
		UseSubHeader("アイテム一覧");
		UseBGM(PageBgm.MyPage);
		scrollPositions = new System.Collections.Generic.Dictionary<int, float>();
		// GetValues yields 1 through 5 here, giving five zero entries.
		foreach (ItemListPage.ItemCategory category in System.Enum.GetValues(typeof(ItemListPage.ItemCategory)))
		{
			scrollPositions.Add((int)category, 0f);
		}
		// Subscriptions are made before PreparePart and the later hooks, so each handler is in
		// place before the lifecycle fires.
		UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(OnPrepareAsObservable(), (UniRx.Unit _) => UseBackground("MyPage/Common"));
		PreparePart();
		UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(OnWillFetchResourceAsObservable(), WillFetchItemResources);
		UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(OnPrepareAssetBundleAsObservable(), (UniRx.Unit _) => PrepareItemList(itemCategoryMap));
		UniRx.ObservableExtensions.Subscribe<UniRx.Unit>(OnTeardownAsObservable(), (UniRx.Unit _) => TeardownItemList(itemCategoryMap));
	}

	private void PreparePart()
	{
		UnityEngine.GameObject itemList = transform.Find("ItemList").gameObject;
		// The part's two positions are given in page-local space and converted to world space.
		AddPart(itemList, transform.TransformPoint(new UnityEngine.Vector3(1000f, 0f, 0f)), transform.TransformPoint(new UnityEngine.Vector3(0f, 0f, 0f)));
	}

	private void PrepareItemList(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ItemType>> itemCategoryMap)
	{
		EnumerableExtensions.ForEachWithIndex<System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<ItemType>>>(itemCategoryMap, PrepareItemCategory, 0);
	}

	public void OnTabClick(UnityEngine.GameObject go)
	{
		// The tab object's name must be the category number, for example "3". Any other name makes
		// int.Parse throw a FormatException.
		int tabNo = int.Parse(go.name);
		OnTabClickCore(tabNo);
	}

	public void OnTabClickCore(int tabNo)
	{
		// The cast is not range-checked. A number with no matching list makes the Find below
		// return null.
		defaultCategory = (ItemListPage.ItemCategory)tabNo;
		UnityEngine.Transform list = transform.Find(string.Format("ItemList/List/{0}", tabNo));
		UIScrollView scrollView = list.Find("Scroll View").GetComponent<UIScrollView>();
		UIGrid grid = list.Find("Scroll View/grid").GetComponent<UIGrid>();
		list.gameObject.SetActive(true);
		// The grid is laid out before the scroll view is reset, so the reset measures the rows
		// that now exist.
		grid.Reposition();
		scrollView.ResetPosition();
	}

	private ItemListItem PrepareItemListItem(Item item, UIGrid grid)
	{
		UnityEngine.GameObject prefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("OtherMenu/Prefabs/Item/ItemListItem");
		UnityEngine.GameObject child = NGUITools.AddChild(grid.gameObject, prefab);
		return child.GetComponent<ItemListItem>();
	}

	private void TeardownItemList(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<ItemType>> itemCategoryMap)
	{
		EnumerableExtensions.ForEachWithIndex<System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<ItemType>>>(itemCategoryMap, (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<ItemType>> itemCategory, int index) =>
		{
			int categoryNo = itemCategory.Key;
			UnityEngine.Transform list = transform.Find(string.Format("ItemList/List/{0}", categoryNo));
			UIScrollView scrollView = list.Find("Scroll View").GetComponent<UIScrollView>();
			UIScrollBar scrollBar = list.Find("Scroll Bar").GetComponent<UIScrollBar>();
			UIGrid grid = list.Find("Scroll View/grid").GetComponent<UIGrid>();
			// A value is saved only when the list is scrolled and its content can scroll.
			// Otherwise the stored value stays as is, which is zero after a restore.
			if (scrollBar.value > 0f && scrollView.shouldMoveVertically)
			{
				scrollPositions[categoryNo] = scrollBar.value;
			}
			// Passing true also collects rows in inactive tabs. Destroying each row's object
			// leaves every grid empty for the next build.
			foreach (UIDragScrollView dragScrollView in grid.transform.GetComponentsInChildren<UIDragScrollView>(true))
			{
				UnityEngine.Object.Destroy(dragScrollView.gameObject);
			}
		}, 0);
	}

	public void AfterDirectUse(ItemListPage.ItemCategory category)
	{
		int tabNo = (int)category;
		OnTabClickCore(tabNo);
	}

	private void WillFetchItemResources(UniRx.Unit unit)
	{
		foreach (System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<ItemType>> itemCategory in itemCategoryMap)
		{
			System.Collections.Generic.List<ItemType> itemTypeList = itemCategory.Value;
			// Unlike PrepareItemCategory, this does not filter by Count, so images are requested
			// for zero-count items too.
			System.Collections.Generic.List<Item> items = UniLinq.Enumerable.ToList<Item>(UniLinq.Enumerable.Where<Item>(SingletonMonoBehaviour<UserService>.Instance.ItemList, (Item item) => itemTypeList.Contains(item.ItemType)));
			foreach (Item item in items)
			{
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetItem(item.ItemType, -1, null), 0, false);
			}
		}
	}

	private void PrepareItemCategory(System.Collections.Generic.KeyValuePair<int, System.Collections.Generic.List<ItemType>> itemCategory, int index)
	{
		int categoryNo = itemCategory.Key;
		System.Collections.Generic.List<ItemType> itemTypeList = itemCategory.Value;
		UnityEngine.Transform list = transform.Find(string.Format("ItemList/List/{0}", categoryNo));
		UIScrollView scrollView = list.Find("Scroll View").GetComponent<UIScrollView>();
		UIGrid grid = list.Find("Scroll View/grid").GetComponent<UIGrid>();
		UnityEngine.GameObject empty = list.Find("Empty").gameObject;
		// Only items the user holds at least one of get a row.
		System.Collections.Generic.List<Item> items = UniLinq.Enumerable.ToList<Item>(UniLinq.Enumerable.Where<Item>(SingletonMonoBehaviour<UserService>.Instance.ItemList, (Item item) => itemTypeList.Contains(item.ItemType) && item.Count > 0));
		foreach (Item item in items)
		{
			ItemListItem listItem = PrepareItemListItem(item, grid);
			if (listItem.IsDirectAvailable(item.ItemType))
			{
				// After a direct use, the callback switches back to the Other tab.
				listItem.Prepare(item, () => AfterDirectUse(ItemListPage.ItemCategory.Other));
			}
			else
			{
				listItem.Prepare(item);
			}
		}
		// The Empty placeholder shows only when the category has no rows.
		empty.SetActive(items.Count == 0);
		UIButton targetTabButton = transform.Find(string.Format("ItemList/Tab/{0}", categoryNo)).GetComponent<UIButton>();
		// The handler is attached again on every build.
		UIButtonExtensions.SetOnClick(targetTabButton, () => OnTabClick(targetTabButton.gameObject));
		bool isSelected = categoryNo == (int)defaultCategory;
		list.gameObject.SetActive(isSelected);
		targetTabButton.GetComponent<UIToggle>().value = isSelected;
		// The overlay covers every tab except the selected one.
		targetTabButton.transform.Find("Overlay").gameObject.SetActive(!isSelected);
		grid.Reposition();
		scrollView.ResetPosition();
		// The stored value is applied after ResetPosition and then cleared, so it is used only
		// once. For example, 0.4 saved at teardown scrolls the next build to 0.4 and leaves 0.
		if (scrollPositions[categoryNo] != 0f && scrollView.shouldMoveVertically)
		{
			UIScrollViewExtensions.MovePositionY(scrollView, scrollPositions[categoryNo]);
			scrollPositions[categoryNo] = 0f;
		}
	}
}
