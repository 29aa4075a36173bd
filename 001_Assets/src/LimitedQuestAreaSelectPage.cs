/*
 * Shows the limited-quest areas of one chapter as a scrolling list, and each entry opens the solo
 * stage selection for its area. The chapter id has to be stored first, through Initialize or
 * Prepare(int), because the area filter and the asset paths both read it. Prepare collects and
 * sorts the areas, caches the NGUI widgets and registers the sliding part. After the asset bundles
 * arrive it fills the grid, lays it out, slides the page in and then re-enables buttons. Teardown
 * destroys the items and slides the page out.
 */
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LimitedQuestAreaSelectPage : StageQuestSelectPageBase
{
	private UIScrollView uiScrollView;
	private UIGrid uiGrid;
	private Transform tweenTransform;
	private int chapterId;
	private List<Area> areaList;
	private List<LimitedAreaListItem> itemList;
	public CustomData customData;
	
	[Serializable]
	public class CustomData
	{
		public GameObject listItemPrefab;
	}
	public void Initialize( int chapterId )
	{
		this.chapterId = chapterId;
	}

	public void Prepare(int chapterId)
	{
		this.chapterId = chapterId;
		Prepare();
	}

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseSubHeader("クエスト選択");
		PrepareOnce();
		PrepareCache();
		PreparePart();

		// Everything below needs the fetched bundles, so list building and the slide-in wait for
		// this promise; energy is given back only after the slide-in finishes.
		PrepareAssetBundle()
		.Done(() =>
		  {
			  tweenTransform.gameObject.SetActive(true);
			  // The area with the lowest DisplayOrder supplies the chapter information shown above
			  // the list.
			  areaInformation.PrepareChapter(areaList.MinBy(area => area.Master.DisplayOrder));
			  PrepareList();
			  Prepared();
			  Enable();
			  uiGrid.Reposition();
			  uiScrollView.ResetPosition();
			  SlideInPage().Done(() =>
				{
					Page.manager.EnableAllButtons();
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
		  });
	}

	public override void Teardown()
	{
		TeardownList();
		SlideOutPage();
	}

	public void PrepareOnce()
	{
		areaList = SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
		 .Where(area => (area.ChapterId == chapterId))
		 .Where(area => area.IsLimitedQuest)
		 .ToList();
		// The subtraction comparator orders by descending id: with ids 3 and 5 it returns 5 - 3 =
		// 2 for (3, 5), so area 5 comes first.
		areaList.Sort((a, b) => b.Id - a.Id);
	}

	protected override void PrepareAssetBundleCore()
	{
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(chapterId));
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetEventChapterAreaBanner(chapterId));
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/stageselect/difficultylevel");
	}

	protected override void PrepareCache()
	{
		base.PrepareCache();
		tweenTransform = transform.Find("EventChapterListAnchor/Tween");
		uiScrollView = tweenTransform.FindComponent<UIScrollView>("Scroll View");
		uiGrid = uiScrollView.transform.FindComponent<UIGrid>("grid");
	}

	protected void PreparePart()
	{
		// Registers the tween for sliding between 1000 units right of the page and its resting
		// point, both at local y -115 and converted to world space.
		AddPart(
		  tweenTransform.gameObject,
		  transform.TransformPoint(new Vector3(1000f, -115f, 0f)),
		  transform.TransformPoint(new Vector3(0f, -115f, 0f))
		);
	}

	protected void PrepareList()
	{
		itemList = new List<LimitedAreaListItem>(areaList.Count);
		// The lowest id is the last entry of the descending list, and each item receives it for
		// comparison.
		var firstArea = areaList.MinBy(area => area.Id);
		areaList.ForEachWithIndex((area, index) =>
		{
			var item = CreateListItem(index);
			item.Prepare(area, firstArea);
			// The lambda captures this iteration's area, so each item opens the stage page for its
			// own area id.
			item.SetOnClick(() => PushQuestSelectPage<StageSelectPage>(page => page.Prepare(Battle.GameType.Solo, area.Id)));
			itemList.Add(item);
		});
	}

	protected void TeardownList()
	{
		foreach (LimitedAreaListItem item in this.itemList)
		{
			item.Teardown();
			UnityEngine.Object.Destroy(item.gameObject);
		}

		this.itemList.Clear();
		this.itemList = null;
	}

	private LimitedAreaListItem CreateListItem(int index)
	{
		// The starting y is cellHeight times index, for example 2 × 100 = 200; the Reposition call
		// in Prepare then lays the grid out.
		Vector3 itemPosition = new Vector3(0f, uiGrid.cellHeight * index);
		GameObject item = NGUITools.AddChild(uiGrid.gameObject, this.customData.listItemPrefab);
		item.name = string.Format("{0}", index);
		item.transform.localPosition = itemPosition;
		return item.GetComponent<LimitedAreaListItem>();
	}
}
