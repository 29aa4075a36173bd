/*
 * Builds a scrolling list of demo-chapter areas and, when one is clicked, replaces itself with a
 * stage-select page for that area. Prepare sets the background, music and headers at once, then
 * waits for the asset bundles before it caches scene references, registers the slide part and
 * fills the grid. Teardown destroys the list items and disables the page once its slide-out
 * finishes. PrepareCache must run before PrepareList, because creating an item reads the cached
 * grid and prefab.
 */
using System;
using System.Linq;
using UnityEngine;

public class DemoQuestAreaSelectPage : Page
{
	private UIScrollView uiScrollView;
	private UIGrid        uiGrid;

	private GameObject questListItemPrefab;

	private UnlockQuestInformation unlockQuestInformation;

	public DemoQuestAreaSelectPage() : base()
	{
	}

	public override void Prepare()
	{
		this.UseQuestBackground(1, true);
		this.UseBGM(PageBgm.MyPage);
		this.UseQuestSubHeader(ChapterType.Demo);
		this.HideSubFooter();
		this.PrepareAssetBundle().Done(delegate()
		{
			this.PrepareCache();
			this.PreparePart();
			this.PrepareList();
			this.Prepared();
			this.Enable();
			// The grid is repositioned after the list is filled so that it lays out the new items.
			// The scroll view is reset afterwards so it starts from its initial offset for the new
			// content.
			this.uiGrid.Reposition();
			this.uiScrollView.ResetPosition();
			this.SlideInAll();
		});
	}

	public override void Teardown()
	{
		// Each list item runs its own Teardown before its GameObject is destroyed. Disable waits
		// for the slide-out to finish, so the page stays active while the animation plays.
		QuestListItem[] items = this.transform.GetComponentsInChildren<QuestListItem>();
		int i = 0;
		int num = items.Length;
		while (i < num)
		{
			QuestListItem questListItem = items[i];
			questListItem.Teardown();
			UnityEngine.Object.Destroy(questListItem.gameObject);
			i++;
		}
		this.SlideOutAll().Done(delegate()
		{
			this.Disable();
		});
	}

	protected void PrepareCache()
	{
		this.uiScrollView = this.transform.Find("AreaAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
		this.uiGrid = this.uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
		this.questListItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/QuestListItem");
	}

	protected void PreparePart()
	{
		GameObject gameObject = this.transform.Find("AreaAnchor/Tween").gameObject;
		// The tween child slides between a point 1000 local units to the right of the page and the
		// page origin. TransformPoint converts both points to world space for AddPart.
		base.AddPart(gameObject, this.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), this.transform.TransformPoint(new Vector3(0f, 0f, 0f)));
	}

	protected void PrepareList()
	{
		EnumerableExtensions.ForEachWithIndex<Area>(from area in SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
		where area.IsDemo
		select area, delegate(Area area, int index)
		{
			QuestListItem questListItem = this.CreateQuestListItem(index);
			questListItem.PrepareDemoListItem(area);
			questListItem.SetOnClick(delegate
			{
				// This page is pushed onto Page.stack before it is torn down. The stage-select
				// prefab is then created under the L2 layer with 193-unit insets at the top and
				// bottom, and prepared in solo mode for the clicked area.
				Page.stack.Push(this);
				this.Teardown();
				Page.Anchor anchor = new Page.Anchor(0, 193, 0, -193);
				Transform stageSelectTransform = Page.PreparePrefab("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor, false);
				StageSelectPage stageSelectPage = stageSelectTransform.GetComponent<StageSelectPage>();
				Battle.GameType gameType = Battle.GameType.Solo;
				int id = area.Id;
				stageSelectPage.Prepare(gameType, id);
			});
		}, 0);
	}

	private QuestListItem CreateQuestListItem(int index)
	{
		// Items are placed at y = cellHeight × index, so a cellHeight of 150 and an index of 2
		// give y 300. The Reposition call later in Prepare rearranges them in the grid.
		Vector3 localPosition = new Vector3(0f, this.uiGrid.cellHeight * index);
		GameObject gameObject = NGUITools.AddChild(this.uiGrid.gameObject, this.questListItemPrefab);
		gameObject.transform.localPosition = localPosition;
		return gameObject.GetComponent<QuestListItem>();
	}
}
