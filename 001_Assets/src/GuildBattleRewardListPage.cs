/*
 * Shows guild battle rewards as tabbed lists, one tab per bonus category. Prepare indexes the
 * categories by their int value and queues every bonus item asset. PrepareBonusList then fills
 * each tab's grid with rank items stacked downward and opens the Weekly tab. Tab and list objects
 * are named by category number, which is how clicks and SetCautionLabel find their targets.
 * Teardown destroys the created rows once the page has slid out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class GuildBattleRewardListPage : Page {
	private static readonly string PREFAB_PATH = "Realm/Prefabs/GuildBattleRewardListRankItem";
	/// <summary>
	/// Disposed and replaced on each Prepare, and disposed again on Teardown and OnDestroy.
	/// </summary>
	private CompositeDisposable eventResources;

	private BonusCategory defaultCategory = BonusCategory.Weekly;
	private GuildBattleBonusList bonusList;
	/// <summary>
	/// Maps each category int to its category data; the keys are also the names of the tab and list
	/// objects.
	/// </summary>
	private Dictionary<int, GuildBattleBonusCategory> bonusCategoryDictionary;

	private GameObject guildBattleRankItemPrefab;
	private GameObject GuildBattleRankItemPrefab {
		get {
			if (guildBattleRankItemPrefab == null) {
				guildBattleRankItemPrefab = Resources.Load<GameObject>(PREFAB_PATH);
			}
			return guildBattleRankItemPrefab;
		}
	}

	public void Prepare(GuildBattleBonusList bonusList) {
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);

		if (eventResources != null) {
			eventResources.Dispose();
		}
		eventResources = new CompositeDisposable();

		bonusCategoryDictionary = new Dictionary<int, GuildBattleBonusCategory>();
		this.bonusList = bonusList;
		
		UseBGM (PageBgm.GuildBgm);
		HideHeader ();
		UseGuildHeader (false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseGuildSubHeader("報酬一覧");
		UseBackground("Mypage/GuildCategoryBG_1");
		
		PreparePart ();
		Prepared ();

		// Without a bonus list the page is still prepared, but no tabs are filled, no assets are
		// queued and no slide-in starts. A category listed twice would make Add throw.
		if (this.bonusList != null && !this.bonusList.Equals(null)) {


			foreach (var bonusCategory in this.bonusList.BonusCategories) {
				bonusCategoryDictionary.Add((int)bonusCategory.Category, bonusCategory);
			}
			PrepareAssetBundle().Done (() => {
				Enable ();
				PrepareBonusList();
				SlideInAll().Done(() => {
					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
				});
			});
		}
		IndividualTutorialData.CheckPrefsAndShowStill(IndividualTutorialData.HashKey.RealmTutorial3, TutorialMessageId.RealmTutorial3);
	}

	private void PreparePart() {
		var rewardListPanel = gameObject.transform.Find("GuildRewardList");
		var rankemProfilePanel = rewardListPanel.gameObject;

		// The list starts 1150 units below the page origin and settles 8 units below it.
		AddPart(
			rankemProfilePanel,
			this.transform.TransformPoint(new Vector3( 0f, -1150f, 0f)),
			this.transform.TransformPoint(new Vector3( 0f, -8f, 0f))
		);
	}

	private void PrepareBonusList() {
		bonusCategoryDictionary.ForEachWithIndex((bonusCategory, index) => {
			int tabNo = bonusCategory.Key;
			GuildBattleBonusCategory category = bonusCategory.Value;
			var targetTab = gameObject.transform.Find(string.Format("GuildRewardList/List/{0}", tabNo));
			var targetScrollView = targetTab.Find("Scroll View").GetComponent<UIScrollView>();
			var targetItem = targetTab.Find("Scroll View/grid");
			var emptyMessage = targetTab.Find("Empty").gameObject;

			// Set caution message.
			SetCautionLabel(targetTab, tabNo);

			// Create list item.
			float height = 0f;
			// Rows are stacked downward, each offset by the total height of the earlier rows plus
			// OBJECT_SPACE. Example: with rows 320 and 240 tall, the second row sits at y -325.
			foreach(var bonusRank in category.BonusRankList) {
 				var rankListItem = PrepareBonusListItem(targetItem.gameObject);
				rankListItem.Prepare(bonusRank);
				rankListItem.transform.localPosition = new Vector3(0f, -height, 0f);
				height += rankListItem.ObjectSize.y + GuildBattleRewardListRankItem.OBJECT_SPACE;
			}

			// Show empty message
			emptyMessage.SetActive(category.BonusRankList.Count == 0);

			// Register events
			var targetTabButton = gameObject.transform.Find(string.Format("GuildRewardList/Tab/{0}", tabNo)).GetComponent<UIButton>();
			// Each tab button's click goes through OnTabClick with the button's own GameObject.
			targetTabButton.SetOnClick(() => OnTabClick(targetTabButton.gameObject));

			// Only the Weekly tab starts active. The others are hidden, with their toggle off and
			// their overlay shown.
			var active = tabNo == (int)defaultCategory;
			targetTab.gameObject.SetActive(active);
			targetTabButton.GetComponent<UIToggle>().value = active;
			targetTabButton.transform.Find("Overlay").gameObject.SetActive(!active);
			targetScrollView.ResetPosition();
		});

		defaultCategory = BonusCategory.Weekly;
	}

	private GuildBattleRewardListRankItem PrepareBonusListItem(GameObject parent) {
		var listItemObj = GameObjectUtil.CreateGameObject(GuildBattleRankItemPrefab, parent);
		return listItemObj.GetComponent<GuildBattleRewardListRankItem>();
	}

	public override void Teardown() {
		SlideOutAll().Done(() => {
			eventResources.Dispose();
			eventResources = null;
			Disable ();
			TeardownList(bonusCategoryDictionary);
		});
	}

	/// <summary>
	/// Queues the item asset of every bonus in every rank of every category before the rows are
	/// built.
	/// </summary>
	protected override void PrepareAssetBundleCore() {
		bonusList.BonusCategories.ForEachWithIndex((bonusCategory, index) => {
			bonusCategory.BonusRankList.ForEach(bonusRank => {
				bonusRank.Bonuses.ForEach(bonus => {
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(AssetPath.GetItem((ItemType)bonus.ItemTypeId, bonus.ChildMasterId));
				});
			});
		});
	}

	private void SetCautionLabel(Transform transform, int tabNo) {
		UILabel cautionLabel = transform.Find("Caution").GetComponent<UILabel>();

		// Tab numbers outside the three categories leave the caution text unchanged.
		switch (tabNo) {
		case (int)BonusCategory.Win:
			cautionLabel.text = bonusList.BonusCaution;
			break;
		case (int)BonusCategory.Weekly:
			cautionLabel.text = bonusList.WeeklyBonusCaution;
			break;
		case (int)BonusCategory.Successive:
			cautionLabel.text = bonusList.SuccessiveBonusCaution;
			break;
		default:
			break;
		}
	}

	public void OnTabClick(GameObject go) {
		// The clicked tab's GameObject name must parse as the category number.
		int tabNo = int.Parse (go.name);
		OnTabClickCore(tabNo);
	}

	public void OnTabClickCore(int tabNo) {
		var target = gameObject.transform.Find(string.Format("GuildRewardList/List/{0}", tabNo));
		SetCautionLabel(target, tabNo);
		var targetScrollView = target.Find("Scroll View").GetComponent<UIScrollView>();
		target.gameObject.SetActive(true);
		targetScrollView.ResetPosition();
	}

	private void OnDestroy () {
		if (eventResources != null) {
			eventResources.Dispose();
		}
	}

	private void TeardownList(Dictionary<int, GuildBattleBonusCategory> bonusCategoryDictionary) {
		bonusCategoryDictionary.ForEachWithIndex((bonusCategory, index) => {
			int tabNo = bonusCategory.Key;
			var targetTab = gameObject.transform.Find(string.Format("GuildRewardList/List/{0}", tabNo));
			
			var targetItem = targetTab.Find("Scroll View/grid");
			// Rows are found by their UIDragScrollView components, including inactive ones, and
			// their GameObjects are destroyed.
			foreach (UIDragScrollView item in targetItem.GetComponentsInChildren<UIDragScrollView>(true)) {
				UnityEngine.GameObject.Destroy(item.gameObject);
			}
		});
	}
}
