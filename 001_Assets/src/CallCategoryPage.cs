/*
 * A gacha selection page that fetches gacha info from the server and builds a looping, NGUI-based
 * tab carousel paired with a category carousel. It also sets up per-tab badges, an indicator row
 * and pickup character animations. Prepare drives the sequence: request, interface map, asset
 * bundle fetch, cached transforms, slide parts, carousel build, badges, indicators and slide-in.
 * After that, the tab scroller and the category scroller keep each other centered through their
 * onCenter callbacks, which route through ChangeTab. ChangeTab updates the shared activeTabId and
 * currentTabNo. A separate CenterTab frame copy is scaled in and out over the centered tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class CallCategoryPage : Page
{
	private Transform callCategoryTransform;
	private Transform tabTransform;
	private Transform indicatorTransform;
	private Transform categoryTransform;
	private Transform pickupTransform;
	private Transform arrowTransform;
	private Transform lunaStoneTransform;
	private Transform frameTransform;
	private Transform frameTabTransform;
	/// <summary>
	/// Filled in PrepareCache with the scene objects found as "L2" and "L3";
	/// SetDrawCallObjectsActive toggles them together.
	/// </summary>
	private List<GameObject> drawCallObjectList;
	/// <summary>
	/// Keyed by 1-based tab id in the order GachaUtil returns the interfaces; tab id N is the
	/// interface shown by every carousel item whose number modulo effectiveTabCount is N - 1.
	/// </summary>
	private Dictionary<int, GachaInterface> gachaInterfaceMap;
	/// <summary>
	/// Tab ids with at least one gacha flagged New in prefs when the map was built; UpdateInterface
	/// clears the prefs flags but does not remove ids from this set.
	/// </summary>
	private HashSet<int> newTabs;
	/// <summary>
	/// Number of distinct gacha interfaces; tabCount is tabLoopCount copies of them so the wrap
	/// carousel can scroll endlessly.
	/// </summary>
	private int effectiveTabCount;
	private int tabLoopCount;
	private int tabCount;
	private int activeTabId;
	/// <summary>
	/// Set when a tab change starts from the category scroller, so ChangeTab skips re-centering the
	/// category and only clears the flag.
	/// </summary>
	private bool fromOnCenterCategory;
	/// <summary>
	/// Set by a button tap so the next category centering skips its swipe sound once.
	/// </summary>
	private bool isTabInstantClick;
	/// <summary>
	/// Carousel item number in 0..tabCount-1 of the centered tab; -1 until the first ChangeTab.
	/// </summary>
	private int currentTabNo = -1;
	/// <summary>
	/// Item number to center first when no tab has been centered yet; set once from the chosen
	/// active tab in PrepareGachaInterfaceMap.
	/// </summary>
	private int startTabNo = -1;
	private int lastBalloonTabId = -1;
	private bool firstStep = true;

	private static readonly int PREVIEW_NORMAL_ID = 1;
	private static readonly int PREVIEW_RARE_ID = 3;

	public bool IsExecuting { get; set; }

	public int PreparedGachaInterfaceId { get; set; }

	public int PreparedTabNo { get; set; }

    public int TabNoFrom
	{
		// C# remainder keeps the sign, so before any tab is centered (currentTabNo -1) this yields
		// -1; with 4 interfaces and item 9 centered it yields 1.
		get { return currentTabNo % effectiveTabCount; }
	}
	public void Prepare(int preparedGachaInterfaceId, int preparedTabNo = -1)
	{
		this.PreparedGachaInterfaceId = preparedGachaInterfaceId;
		this.PreparedTabNo = preparedTabNo;
		this.Prepare();
	}

	public override void Prepare()
	{
		// Paired with RestituteEnergy after the slide-in; on the tutorial story id 1 path the
		// callback returns before that call.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		this.UseBGM(PageBgm.MyPage);
		this.UseBackground("MyPage/ScoutPageBG");
		this.HideSubFooter();

		var request = new API.GachaInfoRequest { IsLogin = false };
		API.Requester
			.StartWith(request)
			.Done((res) =>
		{
			var response = res as API.GachaInfoResponse;
			SingletonMonoBehaviour<UserService>.Instance.PrepareGachas(response);
			// Must run before PrepareAssetBundle, whose core enumerates this map to queue banner,
			// tab and pickup paths.
			var isExistsGacha = this.PrepareGachaInterfaceMap();


			this.PrepareAssetBundle().Done(() =>
			{
				// Order matters: the cached transforms are needed by PreparePart and
				// PrepareGachas, and PrepareIndicator relies on effectiveTabCount set in
				// PrepareGachas.
				this.PrepareCache();
				this.PreparePart();
				this.Enable();
				this.PrepareGachas(response.GachaBadgeInfos);
				this.PrepareBadge(response.ShopLabel);
				this.PrepareIndicator();
				this.UpdateInterface();
				this.Prepared();
				this.SlideInAll().Done(() =>
				{
					manager.EnableOtherButtons("5_gacha");
					// Category item buttons are switched on only after the slide-in completes.
					var enableList = this.categoryTransform.GetComponentsInChildren<UIButton>(true);
					foreach (var enable in enableList) enable.enabled = true;

					if (response.TutorialStory != null)
					{
						// For tutorial story id 1 the callback ends here, so arrows, the stone
						// count and initial tab centering are not set up on this path.
						if (response.TutorialStory.Id == 1)
						{
							return;
						}
						SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
						SingletonMonoBehaviour<StoryService>.Instance.Prepare(response.TutorialStory);
						// The story plays only once its resources are fetched; the loading screen
						// is hidden whether the fetch succeeds or fails.
						SingletonMonoBehaviour<ResourceService>.Instance.Fetch().Always(() =>
						{
							SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
						}).Done(() =>
						{
							SingletonMonoBehaviour<StoryService>.Instance.Play().Done(() => this.UseBGM(PageBgm.MyPage));
						});
					}

					SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
					this.ShowArrow(true);
					this.ShowLunaStone(true);
					this.PreparedInitTab();
				});
			});
		});
	}

	int GetInitEffectiveTabNo()
	{
		// Prefers the already centered tab, then the start tab, else falls back to 0. A value of 0
		// also ends up at 0 through the last branch, which resets startTabNo.
		if (currentTabNo > 0 && currentTabNo < tabCount)
		{
			return currentTabNo;
		}

		if (startTabNo > 0 && startTabNo < effectiveTabCount)
		{
			return startTabNo;
		}

		startTabNo = 0;
		return 0;
	}

	void PreparedInitTab()
	{
		// The onCenter handlers are attached before the instant centering, so the centering below
		// already runs through OnCenterTab and OnCenterCategory.
		var uiCenterOnChild = this.tabTransform.gameObject.GetComponent<UICenterOnChild>();
		uiCenterOnChild.onCenter = this.OnCenterTab;
		var tabItemObject = this.tabTransform.Find((GetInitEffectiveTabNo()).ToString());
		this.SetCenterTabInstant(tabItemObject.gameObject);

		var categoryCenterOnChild = this.categoryTransform.gameObject.GetComponent<UICenterOnChild>();
		categoryCenterOnChild.onCenter = this.OnCenterCategory;
		var categoryItemObject = this.categoryTransform.Find(GetInitEffectiveTabNo().ToString());
		this.SetCenterCategoryInstant(categoryItemObject.gameObject);
	}

	public override void Teardown()
	{
		this.TeardownAsPromise().Done(() => this.Disable());
	}

	public Promises.Promise TeardownAsPromise()
	{
		var deferred = new Promises.Deferred();

		// Pickup objects are rebuilt on each Prepare by PreparePickup, so they are destroyed here
		// rather than kept across visits.
		for (var i = 0; i < this.pickupTransform.childCount; i++)
		{
			UnityEngine.Object.Destroy(this.pickupTransform.GetChild(i).gameObject);
		}
		this.SlideOutAll().Done(() => deferred.Resolve());

		// Updates the manager's badges right away without waiting for the slide-out.
		if (Page.manager != null) Page.manager.UpdateBadge();

		// Resolves only after SlideOutAll finishes; Teardown disables the page at that point.
		return deferred;
	}

	protected override void PrepareAssetBundleCore()
	{
		// Queues three resources per interface; they are loaded later with LoadSprite and Load in
		// PrepareGachas, ShowFrameTab and PreparePickup.
		foreach (var gachaInterface in this.gachaInterfaceMap.Values)
		{
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(gachaInterface.BannerPath);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(gachaInterface.TabItemPath);
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(gachaInterface.PickupAssetBundlePath);
		}
	}

	void PrepareCache()
	{
		this.callCategoryTransform = this.transform.Find("CallCategory");
		this.categoryTransform = callCategoryTransform.Find("CategoryAnchor/CategoryTween/Category/WrapContents");
		this.tabTransform = callCategoryTransform.Find("CategoryAnchor/CategoryTween/Tab/WrapContents");
		this.lunaStoneTransform = this.transform.Find("LunaStone");
		this.indicatorTransform = this.callCategoryTransform.Find("CategoryAnchor/CategoryTween/Indicators");
		this.pickupTransform = this.callCategoryTransform.Find("SSAnimationAnchor/SSAnimationTween/PickupRoot");
		this.arrowTransform = this.callCategoryTransform.Find("Arrow");
		this.frameTransform = this.callCategoryTransform.Find("CategoryAnchor/CategoryTween/CenterTab");

		//フレーム用のタブをプレファブから追加
		GameObject prefab = Resources.Load<GameObject>("Scout/Prefabs/CallCarouselItem");
		// The frame tab is a copy of the carousel item that sits over the center slot; it is named
		// CenterTab so PrepareCenterBadge can reach it at CenterTab/CenterTab.
		this.frameTabTransform = NGUITools.AddChild(this.frameTransform.gameObject, prefab).transform;
		this.frameTabTransform.gameObject.name = "CenterTab";
		this.frameTabTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		var collider = this.frameTabTransform.GetComponent<BoxCollider>();
		// A zero-size collider keeps the overlay from taking taps meant for the carousel item
		// under it.
		collider.size = new Vector2(0.0f, 0.0f);
		this.frameTabTransform.SetActiveSafe(true);

		//フレームタブが縮小完了したらオフにする
		var scaleTween = this.frameTransform.GetComponent<TweenScale>();
		scaleTween.AddOnFinished(OnFinishFrameTabTween);

		this.frameTransform.SetActiveSafe(false);

		//フレームタブ表示OFF
		var drag = this.callCategoryTransform.Find("CategoryAnchor/CategoryTween/Tab").GetComponent<UIScrollView>();
		// Dragging the tab scroller starts shrinking the frame overlay so it does not cover a
		// moving carousel.
		drag.onDragStarted = OnTabDragStarted;

		this.drawCallObjectList = new List<GameObject>
		{
			//関連オブジェクトのアクティブ状態を操作
			GameObject.Find("L2"),
			GameObject.Find("L3"),
		};
	}

	void PreparePart()
	{
		var balloonAnchor = this.callCategoryTransform.Find("BalloonAnchor");
		var balloonObject = balloonAnchor.Find("BalloonTween").gameObject;
		// Each part gets two world points: an offset point (right, below or left of its anchor)
		// and the anchor itself; the NPC instead uses points in page space.
		this.AddPart(balloonObject, balloonAnchor.TransformPoint(new Vector3(1000.0f, 0.0f, 0.0f)), balloonAnchor.TransformPoint(new Vector3(0.0f, 0.0f, 0.0f)));

		var categoryAnchor = this.callCategoryTransform.Find("CategoryAnchor");
		var categoryObject = categoryAnchor.Find("CategoryTween").gameObject;
		this.AddPart(categoryObject, categoryAnchor.TransformPoint(new Vector3(0.0f, -650.0f, 0.0f)), categoryAnchor.TransformPoint(new Vector3(0.0f, 0.0f, 0.0f)));

		var scoutPageNpc = this.callCategoryTransform.transform.Find("ScoutPageNPC").gameObject;
		this.AddPart(scoutPageNpc, this.transform.TransformPoint(new Vector3(1000.0f, -130.0f, 0.0f)), this.transform.TransformPoint(new Vector3(243.0f, -32.0f, 0.0f)));

		var ssAnimationAnchor = this.callCategoryTransform.transform.Find("SSAnimationAnchor");
		var ssAnimationObject = ssAnimationAnchor.Find("SSAnimationTween").gameObject;
		this.AddPart(ssAnimationObject, ssAnimationAnchor.TransformPoint(new Vector3(-1000.0f, 0.0f, 0.0f)), ssAnimationAnchor.TransformPoint(new Vector3(0.0f, 0.0f, 0.0f)));

		this.UpdateHeader(Page.HeaderPosition.Hidden);
	}

	

	void SetBalloonText(string caption)
	{
		var balloonLabel = this.callCategoryTransform.Find("BalloonAnchor/BalloonTween/Label");
		var balloonLabelCpnt = balloonLabel.GetComponent<UILabel>();
		balloonLabelCpnt.text = caption;
	}

	void SetPickupAnimation(int pickupId)
	{
		for (var i = 0; i < this.pickupTransform.childCount; i++)
		{
			var objectTransform = this.pickupTransform.GetChild(i);
			// Pickup children are named by pickup id in PreparePickup, so only the child matching
			// this id stays active.
			var isActive = pickupId.ToString() == objectTransform.gameObject.name;
			objectTransform.gameObject.SetActive(isActive);
		}
	}

	public bool PrepareGachaInterfaceMap()
	{
		var gachaInterfaces = GachaUtil.PrepareGachaInterfaces(false);
		// Fallback tab id used when there is no New tab, no default tab and no requested tab
		// number.
		int candidateTabId = 2;
		this.gachaInterfaceMap = new Dictionary<int, GachaInterface>();
		this.newTabs = new HashSet<int>();
		bool isUseNewTab = false;
		bool existPreparedGachaInterface = false;
		int lastDefaultTabPriority = -1;

		gachaInterfaces.ForEachWithIndex((gachaInterface, index) =>
		{
			// EnumerableExtensions.ForEachWithIndex の第2引数が 0origin なので調整
			var tabId = index + 1;

			gachaInterfaceMap.Add(tabId, gachaInterface);

			// ガチャ自体が New からかどうかかのチェック
			foreach (var gacha in gachaInterface.GachaList)
			{
				if (Singleton<PrefsUtil>.Instance.IsGachaNew(gacha.Id))
				{
					newTabs.Add(tabId);
					break;
				}
			}

			// 前ページからの要求があれば、渡されている GachaInterfaceId か、
			// あとデフォルトで飛ばなければならないタブかどうかのチェック
			if (this.PreparedGachaInterfaceId == gachaInterface.Master.Id)
			{
				this.activeTabId = tabId;
				existPreparedGachaInterface = true;
			}
			else if (!isUseNewTab)
			{
				if (newTabs.Contains(tabId))
				{
					candidateTabId = tabId;
					isUseNewTab = true;
				}
				else if (gachaInterface.Master.DefaultTab && lastDefaultTabPriority < gachaInterface.Master.DefaultPriority)
				{
					lastDefaultTabPriority = gachaInterface.Master.DefaultPriority;
					candidateTabId = tabId;
				}
			}

		});

		// tabid を渡されていないけど、tabNo は指定されていたらその tabNo で
		if (existPreparedGachaInterface == false && PreparedTabNo != -1 && gachaInterfaces.Count != 0)
		{
			// Example: PreparedTabNo 5 with 4 interfaces gives 5 % 4 + 1 = 2, the second tab.
			candidateTabId = (PreparedTabNo % gachaInterfaces.Count) + 1;
		}

		// activeTabId keeps its value across calls, so a tab chosen earlier on this page instance
		// outranks a new candidate.
		if (activeTabId == 0)
		{
			activeTabId = candidateTabId;
		}

		if (startTabNo == -1)
		{
			startTabNo = activeTabId - 1;
		}

		//指定したタブが存在しなかった場合は指定を解除
		if (this.PreparedGachaInterfaceId != 0 && existPreparedGachaInterface == false)
		{
			this.PreparedGachaInterfaceId = 0;
			return false;
		}

		return true;;
	}

	void UpdateInterface()
	{
		var gachaInterface = this.gachaInterfaceMap[this.activeTabId];
		// The balloon text is picked again only when the active tab changes, so re-running this
		// for the same tab keeps the same caption.
		if (this.lastBalloonTabId != this.activeTabId)
		{
			this.SetBalloonText(gachaInterface.RandomBalloonText);
			this.lastBalloonTabId = this.activeTabId;
		}
		this.SetPickupAnimation(gachaInterface.Master.PickupId);

		var prefsOperated = false;
		// Opening a tab clears the New flag for each of its gachas and saves once, only if the
		// list had any entries.
		foreach (var gacha in gachaInterface.GachaList)
		{
			Singleton<PrefsUtil>.Instance.SetGachaNew(gacha.Id, false);
			prefsOperated = true;
		}
		if (prefsOperated) Singleton<PrefsUtil>.Instance.SaveGachaNew();
	}

	void ShowArrow(bool flag)
	{
		this.arrowTransform.gameObject.SetActive(flag);
	}

	void ShowLunaStone(bool flag)
	{
		var lunaLabel = this.lunaStoneTransform.Find("Label").GetComponent<UILabel>();
		this.lunaStoneTransform.gameObject.SetActive(flag);
		lunaLabel.text = SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count.NumberWithDelimiter();
	}

	void ShowFrameTab(bool flag, int tabId = -1)
	{
		var scaleTween = this.frameTransform.GetComponent<TweenScale>();
		// With a tab id, the overlay takes that interface's tab sprite and badge; badge numbering
		// is 0-based, hence tabId - 1.
		if (tabId != -1)
		{
			//フレームタブのビジュアル反映
			var gachaInterface = this.gachaInterfaceMap[tabId];
			var tabItemButton = this.frameTabTransform.GetComponent<UIButton>();
			tabItemButton.normalSprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gachaInterface.TabItemPath);
			var focuseImage = this.frameTabTransform.Find("Background").GetComponent<UI2DSprite>();
			focuseImage.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gachaInterface.TabItemPath);


			//フレームタブのバッジ反映
			this.PrepareCenterBadge(gachaInterface, tabId-1);
		}

		//アニメ開始
		if (flag)
		{
			// Growing always restarts from the tween's start; shrinking plays the same tween in
			// reverse from its current value.
			scaleTween.ResetToBeginning();
		}
		scaleTween.Play(flag);

		//チラつき防止で停止前にタブを表示させる
		if (flag)
		{
			// Activated only when growing; hiding after a shrink is left to OnFinishFrameTabTween.
			this.frameTransform.gameObject.SetActive(true);
		}
	}
	//フレームタブが順拡大縮小し終わったら非表示にする
	public void OnFinishFrameTabTween()
	{
		var scaleTween = this.frameTransform.GetComponent<TweenScale>();
		// The finish callback fires for both directions, so the scale tells a finished shrink
		// (below 0.9) from a finished grow.
		if (scaleTween.value.x < 0.9f)
		{
			this.frameTransform.gameObject.SetActive(false);
		}
	}


	private void PrepareBadgeCore(GachaInterface gachaInterface, string tabPath, int gachaNo)
	{
		// 全部隠す処理
		var commonBadgeTransform = this.callCategoryTransform.Find(string.Format("{0}/CommonBadge/", tabPath));
		// Every badge under CommonBadge is hidden first, so at most one is shown when this method
		// ends.
		for (var i = 0; i < commonBadgeTransform.childCount; i++)
		{
			commonBadgeTransform.GetChild(i).gameObject.SetActive(false);
		}

		// ガチャ番号を元に、表示すべきバッジを出す処理
		if (gachaNo == 0)
		{
			var commonBadge = this.callCategoryTransform.Find(string.Format("{0}/CommonBadge/Free", tabPath));
			commonBadge.gameObject.SetActive(SingletonMonoBehaviour<UserService>.Instance.Badge.CanGachaFree);
		}
		else
		{
			var isExistsFree = false;
			foreach (var gacha in gachaInterface.GachaList)
			{
				if (!gacha.FreeReleased) continue;

				isExistsFree = true;
				break;
			}

			if (isExistsFree)
			{
				var commonBadge = this.callCategoryTransform.Find(string.Format("{0}/CommonBadge/Free", tabPath));
				commonBadge.gameObject.SetActive(true);
			}
			else if (newTabs.Contains(gachaNo + 1))
			{
				var commonBadge = this.callCategoryTransform.Find(string.Format("{0}/CommonBadge/New", tabPath));
				commonBadge.gameObject.SetActive(true);
			}
			else if (!gachaInterface.Master.TabTitle.IsBlank())
			{
				var commonBadge = this.callCategoryTransform.Find(string.Format("{0}/CommonBadge/{1}", tabPath, gachaInterface.Master.TabTitle));
				if (commonBadge != null)
				{
					commonBadge.gameObject.SetActive(true);
				}
			}
		}
	}

	void PrepareBadge(string shopLabel)
	{
		this.PrepareCarouselBadge();
		this.PrepareShopBadge(shopLabel);
	}

	void PrepareCarouselBadge()
	{
		for (var i = 0; i < this.tabLoopCount; i++)
		{
			var gachaNo = 0;
			foreach (var pair in this.gachaInterfaceMap)
			{
				// Item numbers repeat per loop copy: with 4 interfaces, loop 1 and gachaNo 2 give
				// item 6, which shows the third interface because 6 % 4 = 2.
				var tabNo = (i * this.effectiveTabCount) + gachaNo;
				this.PrepareBadgeCore(pair.Value, string.Format("CategoryAnchor/CategoryTween/Tab/WrapContents/{0}", tabNo), gachaNo);
				gachaNo++;
			}
		}
	}

	void PrepareCenterBadge(GachaInterface gachaInterface, int gachaNo)
	{
		PrepareBadgeCore(gachaInterface, "CategoryAnchor/CategoryTween/CenterTab/CenterTab", gachaNo);
	}

	void PrepareShopBadge(string shopLabel)
	{
		var saleLabel = this.callCategoryTransform.Find("SSAnimationAnchor/SSAnimationTween/Shop/Sale").gameObject;
		if (string.IsNullOrEmpty(shopLabel))
		{
			saleLabel.SetActive(false);
		}
		else
		{
			saleLabel.SetActive(true);
			saleLabel.transform.FindComponent<UILabel>("Label").text = shopLabel;
		}
	}

	public void UpdateCarouselBadge(GachaInterface _gachaInterface)
	{
		this.PrepareCarouselBadge();
		// The center overlay is refreshed only when the updated interface is the active one, since
		// it only ever shows the active tab.
		if (this.gachaInterfaceMap[this.activeTabId] == _gachaInterface)
		{
			this.PrepareCenterBadge(_gachaInterface, this.activeTabId - 1);
		}
	}

	public void OnArrowClick(GameObject button)
	{
		var nextTabNo = 0;
		var arrowL = this.arrowTransform.Find("L/arrowL").gameObject;
		// Wraps around all loop copies: with tabCount 12 at item 0 the left arrow targets (0 - 1 +
		// 12) % 12 = 11, and the right arrow at 11 targets 0.
		if (arrowL == button) nextTabNo = ((this.currentTabNo - 1) + this.tabCount) % this.tabCount;
		else nextTabNo = (this.currentTabNo + 1) % this.tabCount;
		this.ShowFrameTab(false);
		var tab = this.tabTransform.Find((nextTabNo).ToString());
		// A non-instant click centers the tab with the normal spring, and the tab's onCenter
		// handler then performs the actual tab change.
		this.OnTabClick(tab.gameObject, false);
	}

	void ChangeTab(int targetno)
	{
		if (!this.fromOnCenterCategory)
		{
			var category = this.categoryTransform.Find(targetno.ToString());
			this.ChangeCategoryCenter(category.gameObject);
		}
		else
		{
			this.fromOnCenterCategory = false;
		}
		// Converts the item number to a 1-based tab id: item 6 with 4 interfaces gives 6 % 4 + 1 =
		// 3.
		activeTabId = (targetno % effectiveTabCount) + 1;
		currentTabNo = targetno;
		this.UpdateInterface();
		this.ChangeIndicator(targetno % effectiveTabCount);
	}

	void OnTabDragStarted()
	{
		ShowFrameTab(false);
	}

	void OnCenterTab(GameObject tabObj)
	{
        //現在のタブと違う、もしくはフレームタブが非表示のときにフレームタブを表示するアニメを再生
		if (int.Parse(tabObj.name) != currentTabNo || !this.frameTransform.gameObject.GetActive())
		{
			ShowFrameTab(true, (int.Parse(tabObj.name) % effectiveTabCount) + 1) ;
		}

		this.ChangeTab(int.Parse(tabObj.name));
	}

    void OnTabClick(GameObject tab, bool instant = false)
	{
		//同じタブを2回連続タップ不可
		if (instant && int.Parse(tab.name) == currentTabNo) return;
		var uiCenterOnChild = this.tabTransform.gameObject.GetComponent<UICenterOnChild>();

		isTabInstantClick = instant;
		uiCenterOnChild.CenterOn(tab.transform);

		//カテゴリ画像は即座に切り替え
		if (instant)
		{
			var category = this.categoryTransform.Find(tab.name);
			this.SetCenterCategoryInstant(category.gameObject);
		}
	}

	void ChangeCategoryCenter(GameObject target)
	{
		var uiCenterOnChild = this.categoryTransform.gameObject.GetComponent<UICenterOnChild>();
		uiCenterOnChild.CenterOn(target.transform);
	}

	void OnCenterCategory(GameObject categoryObj)
	{
		// Ignores centering on the current item, which happens when ChangeTab itself re-centers
		// the category.
		if (int.Parse(categoryObj.name) == currentTabNo)
		{
			return;
		}

		if (!this.isTabInstantClick)
		{
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeNormal);
		}
		else
		{
			this.isTabInstantClick = false;
		}
		// The category change is sent back through the tab scroller so both carousels and the
		// interface stay in step through OnCenterTab and ChangeTab.
		this.fromOnCenterCategory = true;
		var tab = this.tabTransform.Find(categoryObj.name);
		this.OnTabClick(tab.gameObject, false);
	}

	void SetCenterTabInstant(GameObject tab)
	{
		var uiCenterOnChild = this.tabTransform.gameObject.GetComponent<UICenterOnChild>();
		var defaultSpringStrength = uiCenterOnChild.springStrength;
		// A very high spring strength makes the centering look instant; the old strength is
		// restored so later drags and arrow moves keep the normal speed.
		uiCenterOnChild.springStrength = 20000;
		uiCenterOnChild.CenterOn(tab.transform);
		uiCenterOnChild.springStrength = defaultSpringStrength;
	}

	void SetCenterCategoryInstant(GameObject category)
	{
		var uiCenterOnChild = this.categoryTransform.gameObject.GetComponent<UICenterOnChild>();
		var defaultSpringStrength = uiCenterOnChild.springStrength;
		// Same temporary spring strength trick as SetCenterTabInstant, applied to the category
		// scroller.
		uiCenterOnChild.springStrength = 20000;
		uiCenterOnChild.CenterOn(category.transform);
		uiCenterOnChild.springStrength = defaultSpringStrength;
	}

	void UpdateGrids()
	{
		var wrapContents = this.tabTransform.gameObject.GetComponent<UIGrid>();
		wrapContents.Reposition();

		wrapContents = this.categoryTransform.gameObject.GetComponent<UIGrid>();
		wrapContents.Reposition();
	}

	void RefreshWrapContents()
	{
		Vector2 clipOffset;
		Vector3 position;

		// Both panels are put back to horizontal position 0, clip offset 0 and spring target 0
		// before the wrap contents are re-sorted and re-wrapped. This keeps a rebuilt or emptied
		// carousel from keeping the old scroll offset.
		var panel1TF = this.callCategoryTransform.Find("CategoryAnchor/CategoryTween/Tab");
		var panel = panel1TF.GetComponent<UIPanel>();
		var spPanel = panel1TF.GetComponent<SpringPanel>();
		position = panel1TF.localPosition;
		position.x = 0;
		panel1TF.localPosition = position;

		clipOffset = panel.clipOffset;
		clipOffset.x = 0;
		panel.clipOffset = clipOffset;

		position = spPanel.target;
		position.x = 0;
		spPanel.target = position;

		var wrapContents = this.tabTransform.gameObject.GetComponent<UIWrapContent>();
		wrapContents.SortBasedOnScrollMovement();
		wrapContents.WrapContent();

		var panel2TF = this.callCategoryTransform.Find("CategoryAnchor/CategoryTween/Category");
		var panel2 = panel2TF.GetComponent<UIPanel>();
		var spPanel2 = panel2TF.GetComponent<SpringPanel>();
		position = panel2TF.localPosition;
		position.x = 0;
		panel2TF.localPosition = position;

		clipOffset = panel.clipOffset;
		clipOffset.x = 0;
		panel2.clipOffset = clipOffset;

		position = spPanel2.target;
		position.x = 0;
		spPanel2.target = position;

		wrapContents = this.categoryTransform.gameObject.GetComponent<UIWrapContent>();
		wrapContents.SortBasedOnScrollMovement();
		wrapContents.WrapContent();
	}

	void PrepareGachas(List<API.GachaBadgeInfoResponse> gachaBadgeInfos)
	{
		var tabPrefab = Resources.Load<GameObject>("Scout/Prefabs/CallCarouselItem");
		var categoryPrefab = Resources.Load<GameObject>("Scout/Prefabs/CallCategoryItem");

		this.Cleanup();

		// Snapshot of the map entries in enumeration order so entries can be picked by index
		// modulo the interface count.
		var keyValuePairs = new KeyValuePair<int, GachaInterface>[gachaInterfaceMap.Count];
		{
			var i = 0;
			foreach (var keyValuePair in gachaInterfaceMap)
			{
				keyValuePairs[i++] = keyValuePair;
			}
		}

		effectiveTabCount = gachaInterfaceMap.Count;
		// Three copies of every tab give the wrap carousel enough items to loop in both
		// directions.
		tabLoopCount = 3;
		tabCount = tabLoopCount * effectiveTabCount;
		// The build starts at the initial item number and wraps modulo tabCount, so the first
		// created child is the one centered first. Each item number n still shows interface n %
		// effectiveTabCount. Example with 4 interfaces starting at 2: items 2, 3, 4, 5 show
		// interfaces 2, 3, 0, 1.
		var tabNo = this.GetInitEffectiveTabNo();
		int tabNoFront = tabNo;

        
        for (var j = 0; j < tabLoopCount; j++)
		{
			for (var k = tabNoFront; k < this.effectiveTabCount + tabNoFront; k++)
			{
				var pair = keyValuePairs[k % this.effectiveTabCount];
				var tabItemObject = NGUITools.AddChild(this.tabTransform.gameObject, tabPrefab);
				tabItemObject.name = (tabNo % tabCount).ToString();
				tabItemObject.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

				var button = tabItemObject.GetComponent<UIButton>();
				// Tab items are set to gray at once, not through a color tween.
				ChangeButtonColor(button, false, true);
				button.SetOnClick(() => { this.OnTabClick(tabItemObject, true); });
				tabItemObject.SetActive(true);

				// タブのアイテムを設定
				var gachaInterface = pair.Value;
				var _transform = tabItemObject.transform;
				_transform.gameObject.SetActive(true);
				var tabItemButton = tabItemObject.GetComponent<UIButton>();
				tabItemButton.normalSprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gachaInterface.TabItemPath);
				var focuseImage = _transform.Find("Background").GetComponent<UI2DSprite>();
				focuseImage.sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(gachaInterface.TabItemPath);

				// カテゴリの章を設定
				var categoryObject = NGUITools.AddChild(this.categoryTransform.gameObject, categoryPrefab);
				categoryObject.name = (tabNo % tabCount).ToString();
				categoryObject.SetActive(true);
				var cotegoryTransform = categoryObject.transform;
				if (cotegoryTransform != null)
				{
					//章ピックアップに表示するキャラを制作 
					this.PreparePickup(gachaInterface.Master.PickupId, gachaInterface.PickupPrefabPath);

					var callCategoryItem = categoryObject.GetComponent<CallCategoryItem>();
					callCategoryItem.Prepare(gachaInterface, gachaBadgeInfos);
				}
				tabNo++;
			}
		}

		this.UpdateGrids();
		// Only the first build skips the extra wrap refresh; later rebuilds re-sort the new
		// children into the scroll position that was reset.
		if (this.firstStep)
		{
			// 初回のみ代入が何も入っていない状態でWrapAllを呼び出さない
			this.firstStep = false;
		}
		else
		{
			this.RefreshWrapContents();
		}
	}

	void Cleanup()
	{
		NGUITools.DestroyChildren(this.tabTransform);
		NGUITools.DestroyChildren(this.categoryTransform);
		//ガチャボタンの表示部分を再度配置するようにしないと
		//ページを切り替えたときにおかしくなる
		this.RefreshWrapContents();
	}

	void PreparePickup(int pickupId, string pickupPrefabPath)
	{
		// A pickup is created hidden at (0, -80) under PickupRoot and named by its id;
		// SetPickupAnimation later shows the one for the active tab.
		var objectTransform = this.pickupTransform.Find(pickupId.ToString());
		if (objectTransform == null)
		{
			var asset = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>(pickupPrefabPath);
			var gameObject = NGUITools.AddChild(this.pickupTransform.gameObject, asset);
			objectTransform = gameObject.transform;
			objectTransform.gameObject.name = pickupId.ToString();
			objectTransform.gameObject.SetActive(false);
			objectTransform.localPosition = new Vector3(0f, -80f, 0f);
		}
	}

	public void OnShopButtonTap()
	{
		// The current page is pushed so the next page can return here, and then this page slides
		// out.
		Page.stack.Push(current);
		this.Teardown();
		ShopPage.Show();
	}

	public void OnMedalButtonTap()
	{
		Page.stack.Push(current);
		this.Teardown();
		// The arguments are passed to ItemTradesPage.Show as they stand.
		ItemTradesPage.Show(1, 0);
	}

	public void InitializeForPageTransition()
	{
		this.Cleanup();
		this.ShowArrow(false);
		this.ShowLunaStone(false);
	}

	public bool IsActiveTabCorrect(Gacha gacha)
	{
		// Throws KeyNotFoundException if activeTabId is not in the map, for example when no
		// interfaces were loaded.
		return this.gachaInterfaceMap[this.activeTabId].Master.Id == gacha.Interface.Master.Id;
	}

	public static IObservable<UniRx.Unit> PlayGachaAnimation(GachaAnimationFacade gachaAnimationFacade)
	{
		return Observable.Create<UniRx.Unit>(observer =>
		{
			// Subscribers get one value and completion either when the facade reports its
			// preparation ended, after which the scene loading screen is shown, or when the Play
			// coroutine finishes.
			Action onPreparingAtArbitraryTimingEnded = () =>
			{
				observer.OnNext(UniRx.Unit.Default);
				observer.OnCompleted();
				SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
			};
			gachaAnimationFacade.Prepare(onPreparingAtArbitraryTimingEnded);

			Observable
				.FromCoroutine(gachaAnimationFacade.Play, false)
				.Subscribe(_ =>
				{
					observer.OnNext(UniRx.Unit.Default);
					observer.OnCompleted();
				});
			return null;
		});
	}

	void SetDrawCallObjectsActive(bool isActive)
	{
		this.drawCallObjectList.ForEach(gameObject =>
		{
			gameObject.SetActive(isActive);
		});
	}

	public static void PrepareGachaResultPage(List<GachaResult> gachaResults)
	{
		// First throws on an empty list, so callers must pass at least one result.
		var gachaResult = gachaResults.First();
		// A single unit result opens the unit detail page over the whole area; anything else opens
		// the result list with insets of 199 at top and bottom.
		if (gachaResults.Count == 1 && gachaResult.IsUnit)
		{
			var anchor = new Page.Anchor(0, 0, 0, 0);
			var unitDetailObject = Page.PreparePrefab("Units/Prefabs", "UnitDetail", Page.manager.L2Object, anchor);
			var unitDetail = unitDetailObject.GetComponent<UnitDetailPage>();
			unitDetail.Prepare(gachaResult.Response.UnitGachaResult.Id);
		}
		else
		{
			var anchor = new Page.Anchor(0, 199, 0, -199);
			var scoutResultObject = Page.PreparePrefab("Scout/Prefabs", "ScoutResult", Page.manager.L2Object, anchor);
			var scoutResult = scoutResultObject.GetComponent<ScoutResultPage>();
			scoutResult.Prepare(gachaResults);
		}
		var header = Page.HeaderObject;
		var footer = Page.FooterObject;
		var subHeader = Page.SubHeaderInnerObject;
		// Header, footer and sub header are hidden so the result page is shown alone.
		header.SetActive(false);
		footer.SetActive(false);
		subHeader.SetActive(false);
	}

	static void ChangeButtonColor(UIButton button, bool is_active, bool instant = false)
	{
		if (is_active)
		{
			button.defaultColor = Color.white;
			button.hover = Color.white;
			button.pressed = Color.white;
		}
		else
		{
			button.defaultColor = Color.gray;
			button.hover = Color.gray;
			button.pressed = Color.gray;
		}

		// Forcing the Normal state immediately makes the new default color take effect without
		// waiting for hover or press changes.
		button.SetState(UIButtonColor.State.Normal, true);

		if (instant) button.UpdateColor(true);
	}

	void ChangeIndicator(int no)
	{
		// Exactly one indicator, the one at index no, is enabled; indicators were created by
		// PrepareIndicator with names 0..effectiveTabCount-1.
		for (var i = 0; i < this.effectiveTabCount; i++)
		{
			var tabNoThme = i.ToString();
			var gachaIndicatore = this.indicatorTransform.Find(tabNoThme);
			var indicator = gachaIndicatore.GetComponent<Indicator>();
			if (no == i)
			{
				indicator.Enable();
			}
			else
			{
				indicator.Disable();
			}
		}
	}

	void PrepareIndicator()
	{
		var indicatorPrefab = Resources.Load<GameObject>("Common/Prefabs/Indicator");
		// Indicators are rebuilt on every Prepare so their count always matches the current number
		// of interfaces.
		NGUITools.DestroyChildren(this.indicatorTransform);
		for (var i = 0; i < this.effectiveTabCount; i++)
		{
			var tabNoThme = i.ToString();
			var indicator = NGUITools.AddChild(this.indicatorTransform.gameObject, indicatorPrefab);
			indicator.name = tabNoThme;
		}
        indicatorTransform.GetComponent<UIGrid>().Reposition();
	}
}
