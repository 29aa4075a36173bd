/*
 * Builds and runs a popup that shows one stage's quest info: a tab per difficulty, plus boss
 * icons, monster icons and reward items for the selected tab. OpenByStageID uses the quest info
 * cached in UserService, or fetches it from the server and caches it. It then queues icon
 * downloads through WillFetchResources and opens the popup once ResourceService has fetched them.
 * On prepare, the popup builds the tabs, orders the rewards per tab and fills the lists. Switching
 * tabs, opening and closing destroy or rebuild the child icons and re-lay out the grids and scroll
 * view, all driven by currentTabNo.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using API;

public class QuestInfoPopup : PopupComponent {

	private Transform tabTransform;
	private Transform closeButtonTransform;
	private Transform scrollViewTransform;
	private Transform scrollBarTransform;
	private Transform infoDetailTransform;
	private Transform bossTransform;
	private Transform monstersTransform;
	private Transform itemsTransform;
	private Transform stageNameTransform;

	private GameObject itemItemPrefab;
	private GameObject monsterItemPrefab;
	private GameObject bossItemPrefab;
	private GameObject artItemPrefab;

	private QuestInfosResponse questInfo;
	/// <summary>
	/// One reward array per tab, indexed like questInfo.QuestInfos and ordered by SortItems;
	/// PrepareItems reads it for the current tab.
	/// </summary>
	private QuestInfoRewardItemResponse[][] sortedRewardItems;
	private int tabCount;
	private int currentTabNo;
	/// <summary>
	/// Difficulty whose tab is selected first; SetTabNoByDifficultTypeId turns it into
	/// currentTabNo.
	/// </summary>
	private int initialDifficultTypeId;
	/// <summary>
	/// Vertical scroll position applied by ResetAll(true); it is saved before leaving for a monster
	/// detail page and passed back in when reopening.
	/// </summary>
	private float initialScrollY;

	// Sorting order
	ItemType[] sortItemsPriority =
		new ItemType[] {
			ItemType.LunaStone,
			ItemType.GachaTicket,
			ItemType.Stamp,
			ItemType.Degree,
			ItemType.BgImageItem,
			ItemType.BgMusicItem,
			ItemType.GuildBattleAbilityItem,
			ItemType.Unit,
			ItemType.DressupItem,
			ItemType.Regalia,
			ItemType.UnitExceedLimitItem,
			ItemType.RegaliaUnlockItem,
			ItemType.PlayerItem,
			ItemType.UnlockQuestItem,
			ItemType.UnlockStoryItem, 
			ItemType.RegaliaEvolutionMaterial,
			ItemType.RegaliaCompositeMaterial,
			ItemType.UnitSkillMaterial,
			ItemType.EvolutionMaterial, 
			ItemType.UnitCompositeMaterial,
			ItemType.ExchangeableItem,
			ItemType.Zeru,
			ItemType.FreeGachaPoint,
			ItemType.ContributionPoint
		};

	/**
	 *
	 *	Static
	 * 
	 */
	public static QuestInfoPopup OpenByQuestId(QuestMasterDataResponse quest) {
		// Opens on the quest's own difficulty tab; the 0 is only sent as the request difficulty if
		// the stage info is not cached yet.
		return OpenByStageID(quest.StageId, quest.DifficultTypeId, 0);
	}

	/// <summary>
	/// Returns the popup at once, but it is opened later, after the data and icons arrive
	/// asynchronously, so callers must not assume it is visible on return.
	/// </summary>
	public static QuestInfoPopup OpenByStageID(int stageId, int initialDifficultTypeId, int tabDifficultTypeId, float scrollY = 0f) {
		var popup = PreparePopupPrefab<QuestInfoPopup> ("Quest/Prefabs", "QuestInfoPopup", Page.manager.L5Object);
		popup.currentTabNo = 0;
		popup.initialDifficultTypeId = initialDifficultTypeId;
		popup.initialScrollY = scrollY;

		// Cached path: the stage's info was already fetched, so no request is made; only icon
		// resources are queued and fetched before Open.
		if (SingletonMonoBehaviour<UserService> .Instance.QuestInfosMap.ContainsKey (stageId)) {
			popup.questInfo = SingletonMonoBehaviour<UserService> .Instance.QuestInfosMap [stageId];
			popup.WillFetchResources ();
			SingletonMonoBehaviour<ResourceService>.Instance.Fetch ().Done (()=>popup.Open());
			return popup;
		}

		// Uncached path: units are fetched first, then the stage's quest info is requested and
		// stored in the map, so the next open of this stage takes the cached path.
		SingletonMonoBehaviour<UserService>.Instance.FetchAllUnits ().Done (delegate() {
			var request = new QuestInfosRequest ();
			request.StageId = stageId;
			request.DifficultTypeId = tabDifficultTypeId;

			Requester.StartWith (request).Done (delegate(Response a_response) {
				var questInfo = a_response as QuestInfosResponse;
				popup.questInfo = questInfo;
				SingletonMonoBehaviour<UserService> .Instance.UpdateQuestInfosMap (stageId, questInfo);
				popup.WillFetchResources ();
				SingletonMonoBehaviour<ResourceService>.Instance.Fetch ().Done (()=>popup.Open());
			});
		});
		return popup;
	}


	/**
	 *
	 *	Public Methods
	 * 
	 */
	public void WillFetchResources() {
		// Queues every asset the popup will show for all tabs, not just the current one, so
		// switching tabs needs no further download; must run before ResourceService.Fetch.
		foreach (var questInfo in this.questInfo.QuestInfos) {
			foreach (var rewardItem in questInfo.RewardItems) {
				var master = rewardItem.ItemMaster;

				// Art
				if (master.TypeId == (int)ItemType.Unit) {
					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch (Unit.GetIconPath (UnitType.Hero, master.ChildMasterId));

				// Regalia
				} else if (master.TypeId == (int)ItemType.Regalia && rewardItem.QualityTypeId != 0) {
					var regaliaMaster = SingletonMonoBehaviour<UserService> .Instance.RegaliaMasterMap [master.ChildMasterId];
					var iconHash = new Dictionary<string, object> ();
					iconHash.Add ("type_id", regaliaMaster.TypeId);
					iconHash.Add ("quality_type_id", rewardItem.QualityTypeId);

					// The icon path is stored on the reward so PrepareItems can read it later;
					// because cached quest info is reused on every open, the check stops a second
					// open from adding the same key again.
					if (!rewardItem.Hash.ContainsKey ("icon_path")) {
						rewardItem.Hash.Add ("icon_path", RegaliaUtil.GetIconPath (iconHash));
					}

					SingletonMonoBehaviour<ResourceService>.Instance.WillFetch (RegaliaUtil.GetIconAssetBundlePath (iconHash));

				// Other Items
				} else {
					Item.WillFetchAssetBundle ((ItemType)master.TypeId, master.ChildMasterId, master.Params);
				}
			}

			foreach (var monsterInfo in questInfo.Monsters) {
				SingletonMonoBehaviour<ResourceService>.Instance.WillFetch (Unit.GetIconPath (UnitType.Monster, monsterInfo.MonsterMaster.Id));
			}
		}
	}

	/// <summary>
	/// Registers prepare, open and close handlers once. On prepare, PrepareTabs must run before
	/// SortItems, because SortItems sizes its arrays from the tabCount that PrepareTabs sets.
	/// </summary>
	protected override void PrepareOnce() {
		PrepareCache ();

		this.OnPrepareAsObservable ().Subscribe (_ => {
			// Details stay hidden while they are built and are shown by the open handler.
			this.infoDetailTransform.gameObject.SetActive (false);

			PrepareTabs ();
			SortItems ();
			PrepareContents ();
			ResetAll (true);

			this.SetBackKey (() => Close());
		});

		OnOpenAsObservable ().Subscribe (_ => {
			this.infoDetailTransform.gameObject.SetActive (true);
			scrollViewTransform.gameObject.SetActive (true);
			scrollBarTransform.gameObject.SetActive (true);
			// Positions are recomputed after the views become active, and the saved scroll
			// position is restored.
			ResetAll (true);
		});

		this.OnCloseAsObservable ().Subscribe (_ => {
			scrollViewTransform.gameObject.SetActive (false);
			scrollBarTransform.gameObject.SetActive (false);
			// Child icons are destroyed on close; the next prepare rebuilds them from questInfo.
			DestroyContents ();

			ResetAll ();
		});
	}

	private void PrepareCache() {
		// Every lookup goes through the scene object named L5, the layer that OpenByStageID
		// attaches the popup prefab to.
		tabTransform = GameObject.Find ("L5").transform.Find ("QuestInfoPopup/PopUp/Tab");
		closeButtonTransform = GameObject.Find ("L5").transform.Find ("QuestInfoPopup/PopUp/Close");
		scrollViewTransform = GameObject.Find ("L5").transform.Find ("QuestInfoPopup/PopUp/Scroll View");
		scrollBarTransform = GameObject.Find ("L5").transform.Find ("QuestInfoPopup/PopUp/Scroll Bar");
		stageNameTransform = GameObject.Find ("L5").transform.Find ("QuestInfoPopup/PopUp/StageName");
		infoDetailTransform = scrollViewTransform.Find ("InfoDetail");
		bossTransform = infoDetailTransform.Find ("Boss");
		monstersTransform = infoDetailTransform.Find ("Monsters");
		itemsTransform = infoDetailTransform.Find ("Items");

		itemItemPrefab = Resources.Load <GameObject> ("Quest/Prefabs/QuestInfoItemItem");
		monsterItemPrefab = Resources.Load <GameObject> ("Quest/Prefabs/QuestInfoUnitItem");
		bossItemPrefab = Resources.Load <GameObject> ("Quest/Prefabs/QuestInfoBossItem");
		artItemPrefab = Resources.Load <GameObject> ("Quest/Prefabs/QuestInfoArtItem");
	}

	/**
	 *
	 *	Preparers
	 * 
	 */
	private void PrepareContents() {
		// Only the stage name is filled here; SwitchTab rebuilds the other three lists but not
		// this, because the stage stays the same across tabs.
		PrepareInformation ();
		PrepareBoss ();
		PrepareMonsters ();
		PrepareItems ();

		var closeButton = closeButtonTransform.GetComponent<UIButton> ();
		closeButton.SetOnClick (() => OnClickClose ());
	}


	/// <summary>
	/// Falls back to tab 0 when no quest matches; if several quests share the difficulty, the last
	/// one wins because the loop never stops early.
	/// </summary>
	private void SetTabNoByDifficultTypeId(int difficlutTypeId) {
		currentTabNo = 0;

		questInfo.QuestInfos.ForEachWithIndex (delegate (QuestInfoQuestResponse quest, int index) {
			var questMaster = SingletonMonoBehaviour<UserService> .Instance.QuestMap [quest.QuestId];

			if (difficlutTypeId == questMaster.DifficultTypeId) {
				currentTabNo = index;
			}
		});
	}

	/// <summary>
	/// Returns -1 when tabNo is outside the quest list.
	/// </summary>
	private int GetDifficultTypeIdByTabNo(int tabNo) {
		int difficultTypeId = -1;
		questInfo.QuestInfos.ForEachWithIndex (delegate (QuestInfoQuestResponse quest, int index) {
			var questMaster = SingletonMonoBehaviour<UserService> .Instance.QuestMap [quest.QuestId];

			if (index == tabNo) {
				difficultTypeId = questMaster.DifficultTypeId;
			}
		});

		return difficultTypeId;
	}

	private void SwitchTab(int tabNo) {
		currentTabNo = tabNo;

		// Tab objects are named by their index ("0", "1", ...) and are looked up by that name.
		for (int index = 0; index < tabCount; ++index) {
			var tabObject = tabTransform.transform.Find (index.ToString ());
			var uiButton = tabObject.GetComponent <UIButton> ();

			ChangeButtonColor (uiButton, index == tabNo);
		}

		// Old icons must be destroyed before rebuilding, or the new tab's icons would be appended
		// to the previous tab's in the same grids.
		DestroyContents ();
		PrepareBoss ();
		PrepareMonsters ();
		PrepareItems ();
		ResetAll ();
	}

	private void PrepareTabs() {
		tabCount = questInfo.QuestInfos.Count;

		SetTabNoByDifficultTypeId (initialDifficultTypeId);

		// The prefab holds one tab object per Stage.Difficulty value; quests past that count get
		// no tab.
		int maxTabCount = System.Enum.GetValues (typeof(Stage.Difficulty)).Length;

		for (int tabNumber = 0; tabNumber < maxTabCount; tabNumber++) {
			Transform tabObject = tabTransform.transform.Find (tabNumber.ToString ());
			// Tabs are hidden entirely when the stage has only one quest; e.g. with 2 quests and 4
			// difficulties, tabs 0 and 1 show and 2 and 3 are hidden.
			tabObject.gameObject.SetActive (tabCount > 1 && tabNumber < tabCount);

			if (tabNumber < tabCount) {
				var uiButton = tabObject.GetComponent <UIButton> ();
				ChangeButtonColor (uiButton, tabNumber == currentTabNo, true);
				// tabObject is declared inside the loop, so each click handler captures its own
				// tab and parses that tab's name as its number.
				uiButton.SetOnClick (() => SwitchTab (int.Parse (tabObject.name)));
			}
		}

		// Labels and sprites come from each quest's own difficulty, so tab N shows QuestInfos[N]'s
		// difficulty, not the enum value N.
		questInfo.QuestInfos.ForEachWithIndex (delegate(QuestInfoQuestResponse quest, int index) {
			var questMaster = SingletonMonoBehaviour<UserService> .Instance.QuestMap [quest.QuestId];
			var stage = SingletonMonoBehaviour<UserService> .Instance.StageMap [questMaster.StageId];

			var uiButton = tabTransform.FindComponent <UIButton> (index.ToString ());
			ChangeButtonDifficultyText (uiButton, stage, (Stage.Difficulty)questMaster.DifficultTypeId);
		});
	}

	private void PrepareInformation() {
		var stageNameLabel = stageNameTransform.GetComponent <UILabel> ();
		Stage stage = SingletonMonoBehaviour<UserService> .Instance.StageMap [questInfo.StageId];
		stageNameLabel.text = stage.Master.Name;
	}

	private void OnMonsterListItemClick(QuestInfoMonsterResponse monsterInfo) {
		// The popup is closed and the current page is pushed and torn down so the monster detail
		// page can take its place.
		Close ();

		var backPage = Page.current;
		Page.stack.Push (Page.current);
		backPage.Teardown ();

		UIScrollView scrollView = scrollViewTransform.GetComponent<UIScrollView> ();
		// Saves the scroll position for when the popup is reopened; the difficulty of the current
		// tab is read only when the detail page is disabled.
		initialScrollY = scrollView.verticalScrollBar.value;


		var anchor = new Page.Anchor (0, 0, 0, 0);
		var detailPage = Page.PreparePrefab (
			"OtherMenu/Prefabs/PictureBook/Enemy", "EnemyDetail", Page.manager.L2Object,
			anchor);

		var detailPageMonoBehaviour = detailPage.GetComponent<MonsterDetailPage> ();
		detailPageMonoBehaviour.PrepareAlbum (monsterInfo.MonsterMaster.Id);

		// When the detail page goes away, a new popup is opened for the same stage, tab and scroll
		// position, on the cached path.
		detailPageMonoBehaviour.OnDisableAsObservable ().Subscribe (_ => {
			OpenByStageID (questInfo.StageId, GetDifficultTypeIdByTabNo(currentTabNo), 0, initialScrollY);
		});
	}

	private void PrepareBoss() {
		var monsterInfos = questInfo.QuestInfos [currentTabNo].Monsters;

		for (int index = 0; index < monsterInfos.Count; ++index) {
			var monsterInfo = monsterInfos [index];

			// Only boss entries go to the boss grid; PrepareMonsters takes the rest of the same
			// list.
			if (monsterInfo.IsBoss) {
				var listItem = NGUITools.AddChild (bossTransform.gameObject, bossItemPrefab);

				string iconPath = Unit.GetIconPath (UnitType.Monster, monsterInfo.MonsterMaster.Id);
				var icon2d = listItem.transform.Find ("Unit").GetComponent <UI2DSprite> ();
				LazyLoadUtility.LazyLoad (icon2d, iconPath);

				var unitButton = icon2d.gameObject.AddComponent<UIButton> ();
				// monsterInfo is declared inside the loop, so each button opens the detail page
				// for its own monster.
				unitButton.SetOnClick (() => OnMonsterListItemClick (monsterInfo));
			}
		}

		var enemyText = infoDetailTransform.Find ("EnemyText");
		// The enemy heading depends on the whole monster list; PrepareMonsters sets the same value
		// again.
		enemyText.gameObject.SetActive (monsterInfos.Count != 0);
	}

	private void PrepareMonsters() {
		var monsterInfos = questInfo.QuestInfos [currentTabNo].Monsters;

		for (int index = 0; index < monsterInfos.Count; ++index) {
			var monsterInfo = monsterInfos [index];

			if (!monsterInfo.IsBoss) {
				var listItem = NGUITools.AddChild (monstersTransform.gameObject, monsterItemPrefab);

				string iconPath = Unit.GetIconPath (UnitType.Monster, monsterInfo.MonsterMaster.Id);
				var icon2d = listItem.transform.Find ("Unit").GetComponent <UI2DSprite> ();
				LazyLoadUtility.LazyLoad (icon2d, iconPath);

				var unitButton = icon2d.gameObject.AddComponent<UIButton> ();
				unitButton.SetOnClick (() => OnMonsterListItemClick (monsterInfo));
			}
		}

		var enemyText = infoDetailTransform.Find ("EnemyText");
		enemyText.gameObject.SetActive (monsterInfos.Count != 0);
	}

	private void PrepareItems() {
		// Counts the items created, so it ends equal to rewardItems.Length; it decides whether the
		// items heading is shown.
		int index = 0;
		var rewardItems = sortedRewardItems [currentTabNo];

		for (int i = 0; i < rewardItems.Length; ++i) {
			var rewardItem = rewardItems [i];

			GameObject listItem;

			if (rewardItem.ItemMaster.TypeId == (int)ItemType.Regalia && rewardItem.QualityTypeId != 0) {
				//Regalia
				listItem = NGUITools.AddChild (itemsTransform.gameObject, itemItemPrefab);
				var star = listItem.transform.Find ("Rare");
				star.gameObject.SetActive (true);

				var regaliaMaster = SingletonMonoBehaviour<UserService> .Instance.RegaliaMasterMap [rewardItem.ItemMaster.ChildMasterId];
				// Star children are named "1" to childCount and shown while count < RarityId; e.g.
				// RarityId 3 with 5 stars shows 1, 2 and 3 and hides 4 and 5.
				var childCount = star.childCount;
				for (int count = 0; count < childCount; ++count) {
					var child = listItem.transform.Find (string.Format ("Rare/{0}", count + 1));
					child.gameObject.SetActive (count < regaliaMaster.RarityId);
				}

				var icon2d = listItem.transform.Find ("Sprite").GetComponent <UI2DSprite> ();
				// Relies on the "icon_path" entry added in WillFetchResources.
				var iconPath = (SpritePath)rewardItem.Hash ["icon_path"];
				LazyLoadUtility.LazyLoad (icon2d, iconPath);

				// The item prefab has no collider of its own, so a 104 by 104 trigger is added to
				// make the whole cell tappable.
				var boxCollider = listItem.AddComponent<BoxCollider> ();
				boxCollider.size = new Vector3 (104, 104, 1);
				boxCollider.isTrigger = true;

				var unitButton = listItem.AddComponent<UIButton> ();
				unitButton.SetOnClick (() => StartCoroutine (ItemDetailPopup.WaitForPopupClose (rewardItem, false)));
			} else if (rewardItem.ItemMaster.TypeId == (int)ItemType.Unit) {
				//Art
				listItem = NGUITools.AddChild (itemsTransform.gameObject, artItemPrefab);

				var artObject = listItem.transform.Find ("Unit").gameObject;
				var icon2d = artObject.GetComponent <UI2DSprite> ();
				var iconPath = Unit.GetIconPath (UnitType.Hero, rewardItem.ItemMaster.ChildMasterId);
				LazyLoadUtility.LazyLoad (icon2d, iconPath);

				// For art, the button sits on the Unit sprite rather than the cell; true is passed
				// to the detail popup only for this case.
				var unitButton = artObject.AddComponent<UIButton> ();
				unitButton.SetOnClick (() => StartCoroutine (ItemDetailPopup.WaitForPopupClose (rewardItem, true)));
			} else {
				//Item
				listItem = NGUITools.AddChild (itemsTransform.gameObject, itemItemPrefab);

				var icon2d = listItem.transform.Find ("Sprite").GetComponent <UI2DSprite> ();
				var iconPath = Item.FindSpritePath (
					(ItemType)rewardItem.ItemMaster.TypeId, rewardItem.ItemMaster.ChildMasterId, rewardItem.ItemMaster.Params);
				LazyLoadUtility.LazyLoad (icon2d, iconPath);

				var boxCollider = listItem.AddComponent<BoxCollider> ();
				boxCollider.size = new Vector3 (104, 104, 1);
				boxCollider.isTrigger = true;

				var unitButton = listItem.AddComponent<UIButton> ();
				unitButton.SetOnClick (() => StartCoroutine (ItemDetailPopup.WaitForPopupClose (rewardItem, false)));
			}

			++index;
		}

		var itemsText = infoDetailTransform.Find ("ItemsText");
		itemsText.gameObject.SetActive (index != 0);
	}

	/// <summary>
	/// Grids are laid out first, then the table that stacks them, then the scroll view, so each
	/// step uses the sizes set by the one before it.
	/// </summary>
	private void ResetAll(bool initScrollBar = false) {
		UIGrid uiGrid = bossTransform.GetComponent<UIGrid> ();
		uiGrid.Reposition ();

		uiGrid = monstersTransform.GetComponent<UIGrid> ();
		uiGrid.Reposition ();

		uiGrid = itemsTransform.GetComponent<UIGrid> ();
		uiGrid.Reposition ();

		UITable uiTable = infoDetailTransform.GetComponent <UITable> ();
		uiTable.repositionNow = true;
		uiTable.Reposition ();

		var uiScroll = scrollViewTransform.GetComponent <UIScrollView> ();
		// Only prepare and open restore the saved position; tab switches and close keep the
		// current one.
		if (initScrollBar) {
			uiScroll.MovePositionY (initialScrollY);
		}
		uiScroll.UpdatePosition ();
		uiScroll.UpdateScrollbars ();
	}

	private void DestroyContents() {
		NGUITools.DestroyChildren (bossTransform);
		NGUITools.DestroyChildren (monstersTransform);
		NGUITools.DestroyChildren (itemsTransform);
	}

	private void OnClickClose() {
		Close ();
	}

	/**
	 *
	 *	Utils
	 * 
	 */
	private void SortItems() {
		// One bucket pass per priority entry, then a final pass for types not in
		// sortItemsPriority, which keeps their original order.
		sortedRewardItems = new QuestInfoRewardItemResponse[tabCount][];
		int sortLength = sortItemsPriority.Length;

		for (int tabId = 0; tabId < tabCount; tabId++) {
			List<QuestInfoRewardItemResponse> rewardItems = questInfo.QuestInfos [tabId].RewardItems;
			int rewardItemLength = rewardItems.Count;
			int sortCount = 0;

			sortedRewardItems [tabId] = new QuestInfoRewardItemResponse[rewardItemLength];

			for (int sortTime = 0; sortTime <= sortLength; sortTime++) {  // sortTime <= sortLength   cause of remainder of sort
				foreach (var rewardItem in rewardItems) {
					int priorityIndex = System.Array.IndexOf (sortItemsPriority, (ItemType)rewardItem.ItemMaster.TypeId);

					// E.g. with rewards [Zeru, LunaStone, unknown, Unit]: pass 0 takes LunaStone,
					// pass 7 takes Unit, pass 21 takes Zeru and the last pass takes the unknown
					// one, giving [LunaStone, Unit, Zeru, unknown]. Each item lands exactly once,
					// so sortCount ends at rewardItemLength.
					if (priorityIndex == sortTime || (sortTime == sortLength && priorityIndex == -1)) {
						sortedRewardItems [tabId] [sortCount++] = rewardItem;
					}
				}
			}
		}
	}

	/// <summary>
	/// Active tabs show white and inactive ones gray, with the same color in every state so hover
	/// or press does not change it.
	/// </summary>
	private static void ChangeButtonColor(UIButton button, bool is_active, bool instant = false) {
		if (is_active) {
			button.defaultColor = Color.white;
			button.hover = Color.white;
			button.pressed = Color.white;

		} else {
			button.defaultColor = Color.gray;
			button.hover = Color.gray;
			button.pressed = Color.gray;
		}

		button.SetState (UIButtonColor.State.Normal, true);

		if (instant) {
			// With instant set, the color is applied at once instead of tweening, as used when the
			// tabs are first prepared.
			button.UpdateColor (true);
		}
	}

	private void ChangeButtonDifficultyText(UIButton button, Stage stage, Stage.Difficulty diffuculty) {
		var spriteName = TabSpriteNameByDifficulty (diffuculty);
		// For difficulties with no sprite listed, the button keeps its prefab sprite.
		if (!string.IsNullOrEmpty (spriteName)) {
			button.normalSprite = spriteName;
		}

		var label = button.transform.FindComponent<UILabel>("Label");
		label.text = stage.DifficultyText (diffuculty);
	}

	/// <summary>
	/// Returns an empty string for any difficulty not listed in the switch.
	/// </summary>
	private string TabSpriteNameByDifficulty (Stage.Difficulty diffuculty) {
		var spriteName = string.Empty;

		switch (diffuculty) {
		case Stage.Difficulty.Standard:
			spriteName = "StandardTab";
			break;
		case Stage.Difficulty.Expert:
			spriteName = "ExpertTab";
			break;
		case Stage.Difficulty.Ultimate:
			spriteName = "Ultimate";
			break;
		case Stage.Difficulty.Lunatic:
			spriteName = "Lunatic";
			break;
		}

		return spriteName;
	}
}
