using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// マルチのトップ. マルチ用エリアの一覧と、ルーム検索への入口.
/// </summary>
public class MultiTopPage : Page {

	private UIScrollView uiScrollView;
	private UIGrid uiGrid;
	private UIButton roomSearchButton;
	private GameObject questListItemPrefab;

	public override void Prepare() {
		this.UseBackground("Quest/MultiBG");
		this.UseBGM(PageBgm.MultiBgm);
		this.UseQuestSubHeader(ChapterType.Multi);
		this.HideSubFooter();
		this.PrepareAssetBundle().Done(() => {
			this.PrepareCache();
			this.PreparePart();
			this.PrepareList();
			this.Prepared();
			this.Enable();
			this.uiGrid.Reposition();
			this.uiScrollView.ResetPosition();
			this.SlideInAll();
		});
	}

	public override void Teardown() {
		foreach (var item in this.transform.GetComponentsInChildren<QuestListItem>()) {
			Object.Destroy(item.gameObject);
		}
		this.SlideOutAll().Done(() => this.Disable());
	}

	private void PrepareCache() {
		this.uiScrollView = this.transform.Find("AreaAnchor/Tween/Scroll View").GetComponent<UIScrollView>();
		this.uiGrid = this.uiScrollView.transform.Find("grid").GetComponent<UIGrid>();
		this.roomSearchButton = this.transform.Find("AreaAnchor/Tween/RoomSearchButton").GetComponent<UIButton>();
		this.roomSearchButton.SetOnClick(this.OnRoomSearchClick);
		this.questListItemPrefab = Resources.Load<GameObject>("Quest/Prefabs/QuestListItem");
	}

	private void PreparePart() {
		GameObject tween = this.transform.Find("AreaAnchor/Tween").gameObject;
		this.AddPart(tween, this.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), this.transform.TransformPoint(Vector3.zero));
	}

	private void PrepareList() {
		var multiAreas = SingletonMonoBehaviour<UserService>.Instance.AreaMap.Values
			.Where(area => area.Chapter.IsMulti)
			.OrderBy(area => area.Master.DisplayOrder)
			.ToList();

		for (int index = 0; index < multiAreas.Count; index++) {
			var area = multiAreas[index];
			var item = this.CreateQuestListItem(index);
			item.PrepareDemoListItem(area);
			item.SetOnClick(() => {
				Page.stack.Push(this);
				this.Teardown();
				var anchor = new Page.Anchor(0, 193, 0, -193);
				var stageSelectTransform = Page.PreparePrefab("Quest/Prefabs", "StageSelect", Page.manager.L2Object, anchor, false);
				stageSelectTransform.GetComponent<StageSelectPage>().Prepare(Battle.GameType.Multi, area.Id);
			});
		}
	}

	private QuestListItem CreateQuestListItem(int index) {
		var itemObject = NGUITools.AddChild(this.uiGrid.gameObject, this.questListItemPrefab);
		itemObject.transform.localPosition = new Vector3(0f, this.uiGrid.cellHeight * index);
		return itemObject.GetComponent<QuestListItem>();
	}

	private void OnRoomSearchClick() {
		Page.GoToNextPage<RoomListPage>("Quest/Prefabs/Multi", "MultiRoomListPanel").Subscribe(page => {
			page.Prepare(RoomSearchCondition.Default);
		});
	}
}
