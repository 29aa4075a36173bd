using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 図鑑ページ(ユニット・モンスター)
/// 図鑑番号順に項目をページ分けして並べ、手に入れた項目だけ詳細を開ける
/// 「絞り込み」で種族・レア・属性・レルム・タイプを絞る
/// </summary>
public class AlbumPage : AlbumPageBase
{
	private const string LIST_ITEM_PREFAB = "OtherMenu/Prefabs/PictureBook/AlbumListItem";
	private const string FILTER_POPUP_PATH = "PictureBookFilterPopUp";

	private static readonly int[] FILTER_COUNTS = {
		Enum.GetValues(typeof(PictureBookFilterBySpec)).Length,
		Enum.GetValues(typeof(PictureBookFilterByRare)).Length,
		Enum.GetValues(typeof(PictureBookFilterByAttribute)).Length,
		Enum.GetValues(typeof(PictureBookFilterByRealm)).Length,
		Enum.GetValues(typeof(PictureBookFilterByJob)).Length,
	};

	protected static readonly PictureBookFilterSetting filterSetting = new PictureBookFilterSetting();

	protected Album album;
	protected Album.ContentType contentType;
	protected AlbumPaginator paginator = new AlbumPaginator();

	private readonly List<GameObject> listItems = new List<GameObject>();

	public void Prepare(Album.ContentType contentType)
	{
		this.contentType = contentType;
		API.UserAlbumResponse response;
		SingletonMonoBehaviour<UserService>.Instance.AlbumMap.TryGetValue((int)contentType, out response);
		album = new Album(contentType, response);
		paginator.Prepare(FilteredContents, 1);
		Prepare();
	}

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		CacheTransform();
		PrepareHook();
		PreparePager();

		PrepareAssetBundle().Done(() =>
		{
			Prepared();
			Enable();
			ShowCurrentPage();
			SlideInAll();
			PlayAnimation("PictureBook");
		});
	}

	public override void Teardown()
	{
		ClearListItems();
		SlideOutAll().Done(() =>
		{
			Disable();
		});
		PlayAnimation("PictureBookReverse");
	}

	protected virtual void PrepareHook()
	{
		UseSubHeader(contentType == Album.ContentType.Monster ? "モンスター図鑑" : "ユニット図鑑");
		UseSortButton("絞り込み", OnOpenPopUpClick);
		UseBackground("MyPage/Common");
	}

	protected override void PrepareAssetBundleCore()
	{
		foreach (var content in paginator.FindCurrentPageContents().Where(content => content.IsUnlocked))
		{
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(content.AlbumUnit.IconPath);
		}
	}

	private List<Album.AlbumContent> FilteredContents
	{
		get
		{
			var filters = filterSetting.CurrentFilters;
			return album.Contents
				.Where(content => contentType == Album.ContentType.Monster ? filters.IsFilteredEnemy(content) : filters.IsFilteredUnit(content))
				.ToList();
		}
	}

	/// <summary>
	/// 項目が押された時(手に入れた項目だけ)。ユニット・モンスターの詳細ページを開く
	/// </summary>
	public virtual void OnListItemClick(GameObject listItemObject)
	{
		Page.stack.Push(Page.current);
		Teardown();
		var anchor = new Page.Anchor(0, 0, 0, 0);
		if (contentType == Album.ContentType.Unit)
		{
			var unit = album.Contents.Find(content => content.Id == int.Parse(listItemObject.name)).AlbumUnit;
			Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor, false).GetComponent<UnitDetailPage>().PrepareAlbum(unit, GetUnlockedUnitList());
			return;
		}
		var detailTransform = Page.PreparePrefab("OtherMenu/Prefabs/PictureBook/Enemy", "EnemyDetail", Page.manager.L2Object, anchor, false);
		detailTransform.GetComponent<MonsterDetailPage>().PrepareAlbum(int.Parse(listItemObject.name));
	}

	/// <summary>
	/// 手に入れた項目のユニット(詳細でめくる順)
	/// </summary>
	protected List<Unit> GetUnlockedUnitList()
	{
		return album.Contents.Where(content => content.IsUnlocked).Select(content => content.AlbumUnit).ToList();
	}

	#region List

	private void ShowCurrentPage()
	{
		ClearListItems();

		var grid = pageTransform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		var prefab = Resources.Load<GameObject>(LIST_ITEM_PREFAB);
		var contents = paginator.FindCurrentPageContents();
		foreach (var content in contents)
		{
			var item = NGUITools.AddChild(grid.gameObject, prefab);
			item.name = content.Id.ToString();
			PrepareListItem(item, content);
			listItems.Add(item);
		}
		grid.Reposition();
		pageTransform.Find("Scroll View").GetComponent<UIScrollView>().ResetPosition();

		ShowNoUnitLabel(contents.Count == 0);
		UpdatePager();
	}

	private void PrepareListItem(GameObject item, Album.AlbumContent content)
	{
		var itemTransform = item.transform;
		itemTransform.Find("Number").GetComponent<UILabel>().text = string.Format("No.{0:D3}", content.AlbumIndex);
		itemTransform.Find("Unknown").gameObject.SetActive(!content.IsUnlocked);

		var icon = itemTransform.Find("icon").GetComponent<UI2DSprite>();
		icon.sprite2D = content.IsUnlocked
			? SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(content.AlbumUnit.IconPath)
			: null;

		var button = item.GetComponent<UIButton>();
		button.isEnabled = content.IsUnlocked;
		button.SetOnClick(() => OnListItemClick(item));
	}

	private void ClearListItems()
	{
		foreach (var item in listItems)
		{
			if (item != null)
			{
				Destroy(item);
			}
		}
		listItems.Clear();
	}

	#endregion

	#region Pager

	private void PreparePager()
	{
		pageTransform.Find("Pager/Prev").GetComponent<UIButton>().SetOnClick(() => ChangePage(-1));
		pageTransform.Find("Pager/Next").GetComponent<UIButton>().SetOnClick(() => ChangePage(1));
	}

	private void ChangePage(int step)
	{
		var page = paginator.currentPage + step;
		if (page < 1 || page > paginator.numberOfPages)
		{
			return;
		}
		paginator.currentPage = page;
		PrepareAssetBundle().Done(ShowCurrentPage);
	}

	private void UpdatePager()
	{
		pageTransform.Find("Pager/Label").GetComponent<UILabel>().text = string.Format("{0}/{1}", paginator.currentPage, paginator.numberOfPages);
		pageTransform.Find("Pager/Prev").GetComponent<UIButton>().isEnabled = !paginator.IsFirstPage;
		pageTransform.Find("Pager/Next").GetComponent<UIButton>().isEnabled = !paginator.IsLastPage;
	}

	#endregion

	#region Filter

	private Transform FilterPopupTransform
	{
		get { return Page.manager.L5Object.transform.Find(FILTER_POPUP_PATH); }
	}

	private UIButton FilterButton(int block, int no)
	{
		return FilterPopupTransform.Find(string.Format("PopUp/Filter/{0}/{1}", block, no)).GetComponent<UIButton>();
	}

	/// <summary>
	/// 絞り込みポップアップを開く
	/// </summary>
	public void OnOpenPopUpClick()
	{
		filterSetting.Load();
		var popupTransform = FilterPopupTransform;
		for (int block = 0; block < PictureBookFilter.Count; block++)
		{
			popupTransform.Find(string.Format("PopUp/Filter/{0}", block)).gameObject.SetActive(true);
			if (contentType == Album.ContentType.Monster && block != PictureBookFilter.Attribute)
			{
				popupTransform.Find(string.Format("PopUp/Filter/{0}", block)).gameObject.SetActive(false);
				continue;
			}
			for (int no = 0; no < FILTER_COUNTS[block]; no++)
			{
				var b = block;
				var n = no;
				FilterButton(b, n).SetOnClick(() => OnFilterClick(b, n));
			}
		}
		popupTransform.Find("PopUp/OKButton").GetComponent<UIButton>().SetOnClick(OnFilterOkClick);
		popupTransform.Find("PopUp/CancelButton").GetComponent<UIButton>().SetOnClick(CloseFilterPopup);
		UpdateFilterButtons();
		popupTransform.gameObject.SetActive(true);
	}

	private void OnFilterClick(int block, int no)
	{
		var flags = filterSetting.SettingFilters;
		flags.ChangeFlag(block, no, !flags.GetFlag(block, no));
		UpdateFilterButtons();
	}

	private void UpdateFilterButtons()
	{
		var flags = filterSetting.SettingFilters;
		for (int block = 0; block < PictureBookFilter.Count; block++)
		{
			for (int no = 0; no < FILTER_COUNTS[block]; no++)
			{
				var button = FilterButton(block, no);
				button.defaultColor = flags.GetFlag(block, no) ? Color.white : Color.gray;
				button.UpdateColor(true);
			}
		}
	}

	private void OnFilterOkClick()
	{
		filterSetting.Save();
		CloseFilterPopup();
		paginator.Prepare(FilteredContents, 1);
		PrepareAssetBundle().Done(ShowCurrentPage);
	}

	private void CloseFilterPopup()
	{
		FilterPopupTransform.gameObject.SetActive(false);
	}

	#endregion
}
