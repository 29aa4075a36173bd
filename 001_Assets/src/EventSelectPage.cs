/*
 * Builds a scrolling list of open events, optionally limited to one event type, and opens either a
 * stage selection or an event quest when a row is tapped. PrepareOnce wires the page lifecycle:
 * when resources are about to be fetched it sets header, background and music, filters and sorts
 * the events, and queues one banner bundle per event chapter. Once bundles are ready, PrepareList
 * creates the rows, and sliding out destroys them. The vertical scroll position is saved at
 * teardown and reapplied after the next rebuild, so eventList must be filled before PrepareList
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;


public class EventSelectPage : ObservablePage {
	private GameObject listItemPrefab;
	private UIScrollView uiScrollView;
	private UIScrollBar uiScrollBar;
	private UIGrid uiGrid;
	private List<EventListItem> itemList;
	private List<EventContext> eventList;
	/// <summary>
	/// None means no type filter; any other value keeps only events of that type.
	/// </summary>
	private EventContext.EventType selectEventType;
	/// <summary>
	/// Scroll bar value captured in OnTeardown; zero means there is nothing to restore.
	/// </summary>
	private float scrollPosition;


	public EventSelectPage() : base() {
	}


	/// <summary>
	/// Stores the filter, then runs the base Prepare; IsVisible reads the stored value when the
	/// list is built.
	/// </summary>
	public void Prepare(EventContext.EventType eventType) {
		selectEventType = eventType;
		Prepare();
	}


	protected override void PrepareOnce() {
		HideSubFooter();
		PrepareCache();
		PreparePart();

		OnWillFetchResourceAsObservable().Subscribe(_ => {
			UseQuestSubHeader(ChapterType.Event);
			UseBackground("Quest/MultiBG");
			UseBGM(PageBgm.MultiBgm);
			PrepareContext();
			WillFetchAssetBundles();
		});
		OnPrepareAssetBundleAsObservable().Subscribe(_ => {
			PrepareList();
		});
		OnSlideInAllAsObservable().Subscribe(_ => {
			PerformanceService.Instance.RestituteEnergy(this);
		});
		OnSlideOutAllAsObservable().Subscribe(_ => {
			OnTeardown();
		});
	}


	public void OnTeardown() {
		// The bar value is kept only when the view scrolls vertically; otherwise zero is stored,
		// so PrepareList skips restoring.
		scrollPosition = uiScrollView.shouldMoveVertically ? uiScrollBar.value : 0f;

		foreach (var item in itemList) {
			item.Teardown();
			Object.Destroy(item.gameObject);
		}

		itemList.Clear();
		// Left null after teardown; PrepareList allocates a new list sized to eventList.
		itemList = null;
	}


	protected void PrepareContext() {
		// Only open events that pass the type filter are kept, sorted by DisplayOrder; for
		// example, open events with orders 3 and 1 become [1, 3].
		eventList = UserService.Instance.EventMap
			.Values
			.Where(context => IsVisible(context))
			.OrderBy(context => context.DisplayOrder)
			.ToList();
	}


	protected bool IsVisible(EventContext context) {
		if (selectEventType != EventContext.EventType.None && context.Type != selectEventType) {
			return false;
		}
		if (context.State != EventContext.EventState.Open) {
			return false;
		}
		return true;
	}


	protected void WillFetchAssetBundles() {
		foreach (EventContext context in eventList) {
			ResourceService.Instance.WillFetch(string.Format("sprites/quest/banner/chapter{0}", context.ChapterId));
		}
	}


	protected void PrepareCache() {
		listItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/EventListItem");
		var anchor = transform.Find("ListAnchor/Tween");
		uiScrollView = anchor.FindComponent<UIScrollView>("Scroll View");
		uiScrollBar = anchor.FindComponent<UIScrollBar>("Scroll Bar");
		uiGrid = anchor.FindComponent<UIGrid>("Scroll View/grid");
	}


	protected void PreparePart() {
		var group = transform.Find("ListAnchor/Tween").gameObject;
		AddPart(group, transform.TransformPoint(new Vector3(1000f, 0f, 0f)), transform.TransformPoint(new Vector3(0f, 0f, 0f)));
	}


	protected void PrepareList() {
		itemList = new List<EventListItem>(eventList.Count);

		eventList.ForEachWithIndex((context, index) => {
			EventListItem item = CreateListItem(index);
			PrepareListItem(item, context);
			itemList.Add(item);
		});

		uiGrid.Reposition();
		uiScrollView.ResetPosition();

		// The saved position is reapplied only after the grid and view are reset, so it lands on
		// the rebuilt rows.
		if (scrollPosition != 0f && uiScrollView.shouldMoveVertically) {
			uiScrollView.MovePositionY(scrollPosition);
		}
	}


	private void PrepareListItem(EventListItem item, EventContext context) {
		item.PrepareEventListItem(context);

		if (context.Type == EventContext.EventType.Multi) {
			item.SetOnClick(() => {
				// Multi events go straight to the first stage of the chapter's first area; this
				// page is pushed on the stack before it tears down, so back navigation can return
				// to it.
				var chapter = UserService.Instance.ChapterMap[context.ChapterId];
				var area = chapter.FirstArea;
				var stage = area.FirstStage;

				Page.stack.Push(this);
				Teardown();

				var anchor = new Anchor(0, 193, 0, -193);
				var transform = PreparePrefab("Quest/Prefabs", "StageSelect", manager.L2Object, anchor);
				var page = transform.GetComponent<QuestSelectPage>();
				page.Prepare(Battle.GameType.Solo, stage.Id, area.Id);
			});
		}
		else {
			item.SetOnClick(() => {
				manager.CreateEventQuest(context);
			});
		}
	}


	private EventListItem CreateListItem(int index) {
		// Rows start at cellHeight times index before the grid repositions them; for example,
		// index 2 with a cellHeight of 120 starts at y 240.
		var gridAnchor = new Vector3(0f, uiGrid.cellHeight * index);
		var obj = NGUITools.AddChild(uiGrid.gameObject, listItemPrefab);
		obj.transform.localPosition = gridAnchor;
		return obj.GetComponent<EventListItem>();
	}

}
