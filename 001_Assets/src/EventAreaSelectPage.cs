/*
 * Lists the areas of one event chapter and opens a stage-select page for the area that is clicked.
 * Create or Prepare(EventContext) must supply the context first, because Prepare reads its
 * background, music and chapter id. Prepare collects and sorts the chapter's areas and registers
 * their asset downloads. Once the bundles are ready it fills the chapter header and the list,
 * enables the page and slides it in. The energy taken from PerformanceService at the start is
 * returned only after the slide-in completes.
 */
using API;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventAreaSelectPage : StageQuestSelectPageBase
{
	[Serializable]
	public class CustomData
	{
		public GameObject listItemPrefab;
	}

	private UIScrollView  uiScrollView;
	private UIGrid        uiGrid;
	private Transform    tweenTransform;

	private List<Area>           areaList;
	private List<EventAreaListItem> itemList;

	public CustomData customData  = null;

	private EventContext context = null;

	public static EventAreaSelectPage Create(EventContext context)
	{
		// The page reuses the StageSelect prefab, placed under the L2 layer with 193-unit insets
		// at the top and bottom. The context is stored before any Prepare call reads it.
		Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
		EventAreaSelectPage eventAreaSelectPage = Page.PreparePagePrefab<EventAreaSelectPage>("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor, false);
		eventAreaSelectPage.context = context;
		return eventAreaSelectPage;
	}

	public void Initialize(EventContext context)
	{
		this.context = context;
	}

	public void Prepare(EventContext context)
	{
		this.Initialize(context);
		this.Prepare();
	}

	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		base.UseSubHeader("クエスト選択");
		base.UseEventBackground(this.context.EventBackgroundName);
		base.UseBGM(this.context.EventBgmName);
		this.PrepareOnce();
		this.PrepareCache();
		this.PreparePart();
		this.PrepareAssetBundle().Done(delegate()
		{
			this.tweenTransform.gameObject.SetActive(true);
			// The chapter header is filled from the area with the lowest DisplayOrder. The list
			// itself follows areaList's descending Id order.
			base.areaInformation.PrepareChapter(EnumerableExtensions.MinBy<Area>(this.areaList, (Area area) => area.Master.DisplayOrder));
			this.PrepareList();
			this.Prepared();
			this.Enable();
			this.uiGrid.Reposition();
			this.uiScrollView.ResetPosition();
			this.SlideInPage().Done(delegate()
			{
				// Buttons are re-enabled only after the slide-in animation has completed.
				Page.manager.EnableAllButtons();
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
		});
	}

	public override void Teardown()
	{
		this.TeardownList();
		this.SlideOutPage();
	}

	public void PrepareOnce()
	{
		this.areaList = Enumerable.ToList<Area>(Enumerable.Where<Area>(SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values, (Area area) => area.ChapterId == this.context.ChapterId));
		// The sort is by descending Id, so areas with ids 3, 1 and 2 end up ordered 3, 2, 1. Index
		// 0 in the grid therefore holds the highest id.
		this.areaList.Sort((Area a, Area b) => b.Id - a.Id);
	}

	protected override void PrepareAssetBundleCore()
	{
		// Registers three fetches before the page is built: the chapter's stage-select area
		// assets, its area banner, and the shared default stage-select sprites.
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetQuestStageSelectArea(this.context.ChapterId), 0, false);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetEventChapterAreaBanner(this.context.ChapterId), 0, false);
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch("sprites/quest/stageselect/default", 0, false);
	}

	protected override void PrepareCache()
	{
		base.PrepareCache();
		this.tweenTransform = base.transform.Find("EventChapterListAnchor/Tween");
		this.uiScrollView = this.tweenTransform.FindComponent<UIScrollView>("Scroll View");
		this.uiGrid = this.uiScrollView.transform.FindComponent<UIGrid>("grid");
	}

	protected void PreparePart()
	{
		GameObject gameObject = this.tweenTransform.gameObject;
		// The tween slides in from 1000 local units to the right onto the page origin, with both
		// points at a y offset of -115.
		base.AddPart(gameObject, base.transform.TransformPoint(new Vector3(1000f, -115f, 0f)), base.transform.TransformPoint(new Vector3(0f, -115f, 0f)));
	}

	protected void PrepareList()
	{
		this.itemList = new List<EventAreaListItem>(this.areaList.Count);
		// The area with the smallest Id is passed to every item as the chapter's first area.
		Area firstArea = EnumerableExtensions.MinBy<Area>(this.areaList, (Area area) => area.Id);
		EnumerableExtensions.ForEachWithIndex<Area>(this.areaList, delegate(Area area, int index)
		{
			EventAreaListItem eventAreaListItem = this.CreateListItem(index);
			eventAreaListItem.Prepare(this.context, area, firstArea);
			eventAreaListItem.SetOnClick(delegate
			{
				// PushQuestSelectPage receives a callback that prepares the new StageSelectPage in
				// solo mode. The closure captures the area from this iteration of the loop.
				base.PushQuestSelectPage<StageSelectPage>(delegate(StageSelectPage page)
				{
					Battle.GameType gameType = Battle.GameType.Solo;
					int id = area.Id;
					page.Prepare(gameType, id);
				});
			});
			this.itemList.Add(eventAreaListItem);
		}, 0);
	}

	protected void TeardownList()
	{
		// This needs a list built by PrepareList. itemList is set to null at the end, so a second
		// call before the next PrepareList has no list to walk.
		foreach (EventAreaListItem current in this.itemList)
		{
			current.Teardown();
			UnityEngine.Object.Destroy(current.gameObject);
		}
		this.itemList.Clear();
		this.itemList = null;
	}

	private EventAreaListItem CreateListItem(int index)
	{
		Vector3 localPosition = new Vector3(0f, this.uiGrid.cellHeight * index);
		GameObject gameObject = NGUITools.AddChild(this.uiGrid.gameObject, this.customData.listItemPrefab);
		// Items are named by their index, so the third item becomes "2".
		gameObject.name = string.Format("{0}", index);
		gameObject.transform.localPosition = localPosition;
		return gameObject.GetComponent<EventAreaListItem>();
	}
}
