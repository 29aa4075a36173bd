/*
 * Shows the start-dash mission rewards as one tab and panel per step (1 to 4) and plays the reward
 * animations for anything the latest response marks as newly received. Open(response) builds an
 * achievement model for each entry. It splits each step's complete bonus from its posters and
 * queues every asset those panels need, then calls the parameterless Open once the fetch finishes.
 * The lifecycle hooks wired in PrepareOnce show the current step's panel, start the animation
 * chain when something was newly received, and reset state on close. The panel methods share
 * currentStepId, currentShowStepId and prepareFlags. The To... methods close the popup and move to
 * another screen.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UniLinq;
using UniRx;

public class StartDashAchievementPopup : PopupComponent
{
	// パス系
	public const string BANNER_PATH_FORMAT = "Sprites/Campaign/Informationbanner/StartDashMission{0}";
	public const string POSTER_BG_ASSET_PATH = "Sprites/Common/StartDashMission1";

	// 定数
	private const int LAST_STEP_ID = 4;
	/// <summary>
	/// Step whose just-received complete bonus leads to the review popup; its overlay is also left
	/// untouched when its panel is prepared.
	/// </summary>
	private const int OPEN_REVIEW_POPUP_STEP_ID = 1;
	public const float STAMP_ANIMATION_INTERVAL = 0.3f;
	public const float BONUS_ANIMATION_INTERVAL = 0.4f;
	public const float AUTO_TAB_CHANGE_INTERVAL = 0.2f;
	public const float OPEN_REVIEW_POPUP_INTERVAL = 1f;

	// フィールド系
	private readonly int[] STEP_IDS = new int[] { 1, 2, 3, 4 };
	/// <summary>
	/// Posters of the ordinary achievements, grouped by step; the complete bonus of each step is
	/// kept apart in completeAchievementMap.
	/// </summary>
	private Dictionary<int, List<StartDashAchievementPoster>> achievementPosterGroupedByStepId;
	/// <summary>
	/// One complete-bonus achievement per step; Add throws if a response carries two for the same
	/// step, and later lookups throw if a step has none.
	/// </summary>
	private Dictionary<int, StartDashAchievement> completeAchievementMap;
	/// <summary>
	/// True when the response listed any newly received id; OnOpen plays animations only then.
	/// </summary>
	private bool nowReceived;
	private int currentStepId;
	/// <summary>
	/// Step whose panel is visible; 0 means none, which forces the next ChangePanelView to run.
	/// </summary>
	private int currentShowStepId;
	/// <summary>
	/// Steps whose panel has been built since the last prepare, so PreparePanelView runs at most
	/// once per step per opening.
	/// </summary>
	private HashSet<int> prepareFlags = new HashSet<int>();
	/// <summary>
	/// This map and the two below are keyed by parsing each GameObject's name as an int, so tab and
	/// panel names must be the bare step numbers.
	/// </summary>
	private Dictionary<int, UIToggle> tabObjectMap;
	private Dictionary<int, Animator> bannerStampAnimatorMap;
	[SerializeField] List<UIToggle> tabObjectList;
	private Dictionary<int, GameObject> panelObjectMap;
	[SerializeField] List<GameObject> panelObjectList;
	[SerializeField] List<StartDashAchievementPoster> achievementPosterList;
	private MissionBonusItem achievementBonusItem;

	/// <summary>
	/// Created under the "L5" object on first use and reused afterwards.
	/// </summary>
	private MissionBonusItem AchievementBonusItem
	{
		get
		{
			if (achievementBonusItem == null)
			{
				var prefab = Resources.Load<GameObject>("MyPage/Prefabs/MissionBonusItem");
				achievementBonusItem = NGUITools.AddChild(GameObject.Find("L5"), prefab).GetComponent<MissionBonusItem>();
				achievementBonusItem.name = "MissionBonusItem";
			}
			return achievementBonusItem;
		}
	}

	/// <summary>
	/// Example: ReceiveBonusArchivementIds = [12] makes achievement 12 IsNowReceived and sets
	/// nowReceived. Every ordinary achievement id must match a poster Id, or the lookup below
	/// throws.
	/// </summary>
	public void Open(API.StartDashAchievementListResponse response)
	{
		achievementPosterGroupedByStepId = new Dictionary<int, List<StartDashAchievementPoster>>();
		completeAchievementMap = new Dictionary<int, StartDashAchievement>();
		var now = new HashSet<int>(response.ReceiveBonusArchivementIds.ConvertAll(val => (int)val));
		nowReceived = now.Count() > 0;
		var achievementPosterMap = achievementPosterList.ToDictionary(a => a.Id, a => a);
		foreach (var res in response.Achievements)
		{
			var achievement = new StartDashAchievement(res, now.Contains(res.Id));
			// Queued now so the bonus icon is available when the reward animation shows it.
			SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(achievement.BonusItem.IconAssetBundlePath);
			if (achievement.IsCompleteBonus)
			{
				completeAchievementMap.Add(achievement.StepId, achievement);
			}
			else
			{
				var achievementPoster = achievementPosterMap[achievement.Id];
				achievementPoster.Prepare(achievement);
				if (!achievementPosterGroupedByStepId.ContainsKey(achievement.StepId))
				{
					achievementPosterGroupedByStepId[achievement.StepId] = new List<StartDashAchievementPoster>();
				}
				achievementPosterGroupedByStepId[achievement.StepId].Add(achievementPoster);
			}
		}
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(POSTER_BG_ASSET_PATH);
		currentStepId = response.CurrentStepId;
		// Receiving the last step's complete bonus just now finishes the mission, so the player
		// flag is set and the my-page entry button is hidden.
		if (completeAchievementMap[LAST_STEP_ID].IsNowReceived)
		{
			SingletonMonoBehaviour<UserService>.Instance.Player.IsCompleteStartDashMission = true;
			// xxx: ハードコーディングなので要注意
			var button = GameObject.Find("L1").transform.Find("MyPagePanelWrapper/MyPagePanel/MyPage/StartMissionButton");
			button.gameObject.SetActive(false);
		}
		// Queues one banner per step, e.g. step 3 gives
		// "Sprites/Campaign/Informationbanner/StartDashMission3".
		SingletonMonoBehaviour<ResourceService>.Instance.WillFetch(STEP_IDS.Select(i => string.Format(BANNER_PATH_FORMAT, i)));
		var observable = SingletonMonoBehaviour<ResourceService>.Instance.FetchAsObservable();
		// The popup opens only after every queued asset has been fetched; AddTo ends the
		// subscription with this GameObject.
		observable.Subscribe(_ => Open()).AddTo(gameObject);
	}

	protected override void PrepareOnce()
	{
		foreach (var tab in tabObjectList)
		{
			var button = tab.GetComponent<UIButton>();
			// Tab names are the step ids; the local stepId gives each click handler its own value.
			var stepId = int.Parse(button.name);
			button.SetOnClick(() => SelectPanel(stepId));
		}
		tabObjectMap = tabObjectList.ToDictionary(g => int.Parse(g.name), g => g);
		panelObjectMap = panelObjectList.ToDictionary(g => int.Parse(g.name), g => g);
		// Each panel's stamp animator sits under Banner/Stamp.
		bannerStampAnimatorMap = panelObjectList.ToDictionary(g => int.Parse(g.name), g => g.transform.Find("Banner/Stamp").GetComponent<Animator>());
		OnOpenAsObservable().Subscribe(_ => OnOpen()).AddTo(gameObject);
		OnPrepareAsObservable().Subscribe(_ => OnPrepare()).AddTo(gameObject);
		OnCloseAsObservable().Subscribe(_ => OnClose()).AddTo(gameObject);
	}

	void OnPrepare()
	{
		// Clearing the flags and setting currentShowStepId to 0 makes ChangePanelView rebuild the
		// current step's panel with fresh data.
		prepareFlags = new HashSet<int>();
		currentShowStepId = 0;
		ChangePanelView(currentStepId);
	}

	void OnOpen()
	{
		if (nowReceived)
		{
			StartCoroutine(PlayAnimations());
		}
	}

	public void OnClickClose()
	{
		Close();
	}

	void OnClose()
	{
		// completeAchievementMap is not cleared here; the next Open replaces it.
		achievementPosterGroupedByStepId.Clear();
		currentStepId = 0;
		prepareFlags.Clear();
		currentShowStepId = 0;
	}

	public void SelectPanel(int stepId)
	{
		ChangePanelView(stepId);
	}

	/// <summary>
	/// Returns early only when the step is already shown and built. Otherwise it builds the panel
	/// if needed and leaves exactly the matching tab selected and the matching panel active.
	/// </summary>
	private void ChangePanelView(int stepId)
	{
		var isPrepared = prepareFlags.Contains(stepId);
		// apply同じなら描画し直さない
		if (currentShowStepId == stepId && isPrepared)
		{
			return;
		}
		currentShowStepId = stepId;
		if (!isPrepared)
		{
			PreparePanelView(stepId);
		}
		foreach (var tabItem in tabObjectMap)
		{
			var key = tabItem.Key;
			var tab = tabItem.Value;
			tab.Set(key == stepId);
		}
		foreach (var panelItem in panelObjectMap)
		{
			var key = panelItem.Key;
			var panel = panelItem.Value;
			panel.SetActive(key == stepId);
		}
	}

	/// <summary>
	/// The banner sprite is read from assets fetched in Open, so this must run after that fetch.
	/// </summary>
	private void PreparePanelView(int stepId)
	{
		var panel = panelObjectMap[stepId];

		// バナー
		panel.transform.Find("Banner").GetComponent<UI2DSprite>().sprite2D = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite(string.Format(BANNER_PATH_FORMAT, stepId));

		// オーバーレイ
		if (stepId > currentStepId)
		{
			panel.transform.Find("overlay").gameObject.SetActive(true);
		}
		else if (stepId != OPEN_REVIEW_POPUP_STEP_ID)
		{
			panel.transform.Find("overlay").gameObject.SetActive(false);
		}

		// カンスト報酬の判子
		var completeAchievement = completeAchievementMap[stepId];
		// The stamp shows at once only for a bonus received earlier; one received just now starts
		// hidden so the completion animation can reveal it.
		var isEnableStamp = (completeAchievement.IsReceived && !completeAchievement.IsNowReceived);
		bannerStampAnimatorMap[stepId].GetComponent<AnimatedAlpha>().alpha = isEnableStamp ? 1 : 0;

		// 要素
		foreach (var poster in achievementPosterGroupedByStepId[stepId])
		{
			poster.Initialize();
		}
		prepareFlags.Add(stepId);
	}

	/// <summary>
	/// Completes on the first frame with a left mouse press or touch.
	/// </summary>
	public Coroutine WaitForClick()
	{
		return Observable.EveryUpdate()
			.Where(_ => Input.GetMouseButtonDown(0))
			.First()
			.StartAsCoroutine();
	}

	/// <summary>
	/// InvisibleOverlay covers the whole chain. If step 1's complete bonus was just received, it
	/// waits a second, plays the cancel sound, and opens the review popup only after Close
	/// finishes.
	/// </summary>
	IEnumerator PlayAnimations()
	{
		InvisibleOverlay.Instance.Show();
		yield return PlayAnimations(currentStepId);

		if (completeAchievementMap[OPEN_REVIEW_POPUP_STEP_ID].IsNowReceived)
		{
			yield return new WaitForSeconds(OPEN_REVIEW_POPUP_INTERVAL);
			SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.Cancel);
			Close().Done(() => {
				var reviewPopup = PreparePopupPrefab<ReviewPopup>("Common/Prefabs", "ReviewPopup");
				reviewPopup.Open();
			});
		}
		
		InvisibleOverlay.Instance.Hide();
		yield return null;
	}

	/// <summary>
	/// Shows the step, presses the stamps of its newly received posters and then shows each bonus,
	/// waiting for a click. If the step's complete bonus was also just received, it plays the
	/// banner stamp and that bonus, then repeats for the next step. A step with no newly received
	/// posters ends the chain before its complete bonus is checked.
	/// </summary>
	IEnumerator PlayAnimations(int stepId)
	{
		ChangePanelView(stepId);

		var currentStepReceivedAchievements = achievementPosterGroupedByStepId[stepId].Where(p => p.Achievement.IsNowReceived);
		if (currentStepReceivedAchievements.Count() == 0)
		{
			yield break;
		}

		yield return StartCoroutine(PlayClearedStampAnimation());
		yield return new WaitForSeconds(BONUS_ANIMATION_INTERVAL);

		foreach (var receivedAchievement in currentStepReceivedAchievements)
		{
			yield return PlayAchievementBonusAnimation(receivedAchievement.Achievement);
		}
		AchievementBonusItem.Hide();

		// 全報酬獲得演出
		var completeAchievement = completeAchievementMap[stepId];
		if (completeAchievement.IsNowReceived)
		{
			yield return new WaitForSeconds(STAMP_ANIMATION_INTERVAL);

			var bannerStampAnimator = bannerStampAnimatorMap[stepId];
			bannerStampAnimator.enabled = true; // Unityの仕様的にこれが無いと再生されない
			yield return bannerStampAnimator.PlayAsObservable("StartDashMissionCompleteAnimation").ToYieldInstruction();
			// The animator is switched on only for this clip.
			bannerStampAnimator.enabled = false;

			yield return PlayAchievementBonusAnimation(completeAchievement);
			AchievementBonusItem.Hide();

			// After step 4 the chain ends; currentStepId stays 4.
			var nextStepId = stepId + 1;
			if (nextStepId > LAST_STEP_ID)
			{
				yield break;
			}

			// Raised before the next panel is shown so that, if the panel is built now,
			// PreparePanelView treats the step as reached and hides its overlay.
			currentStepId = nextStepId;
			yield return new WaitForSeconds(AUTO_TAB_CHANGE_INTERVAL);
			yield return PlayAnimations(nextStepId);
		}
	}

	IEnumerator PlayClearedStampAnimation()
	{
		// currentShowStepId was just set by ChangePanelView in PlayAnimations(stepId), so this is
		// the step being animated.
		var shouldPressStampPosters = achievementPosterGroupedByStepId[currentShowStepId].Where(p => p.Achievement.IsNowReceived);
		if (shouldPressStampPosters.Count() == 0)
		{
			yield break;
		}

		yield return new WaitForSeconds(STAMP_ANIMATION_INTERVAL);
		// しっくりくる調整してたら(0.2)秒くらいまでは遅らせやすい模様
		Invoke("PlayStampSoundEffect", AUTO_TAB_CHANGE_INTERVAL);
		var observableList = new List<IObservable<UniRx.Unit>>();
		foreach (var poster in shouldPressStampPosters)
		{
			observableList.Add(poster.PlayClearedStampAnimationAsObservable());
		}
		// Zip emits once every poster's stamp observable has emitted, so this waits for the
		// slowest stamp.
		yield return Observable.Zip(observableList).First().ToYieldInstruction();
	}

	/// <summary>
	/// The entrance animation plays only when the item is hidden, so consecutive bonuses swap the
	/// item in place. The caller hides it after the last one.
	/// </summary>
	Coroutine PlayAchievementBonusAnimation(StartDashAchievement achievement)
	{
		AchievementBonusItem.SetItem(achievement.BonusItem);
		if (!AchievementBonusItem.IsActive)
		{
			AchievementBonusItem.Show();
			AchievementBonusItem.PlayAnimation();
		}
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.GetItem);
		return WaitForClick();
	}

	public void PlayStampSoundEffect()
	{
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.Stamp);
	}

	public void PlayOpenSoundEffect()
	{
		SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.SwipeAlbum);
	}

	/// <summary>
	/// Puts the current page onto Page.stack before tearing it down, then the caller builds the
	/// destination on L2Object.
	/// </summary>
	private void CloseAndTeardownPage()
	{
		Close();
		Page.stack.Push(Page.current);
		Page.current.Teardown();
	}

	/// <summary>
	/// Each To... method below follows the same order: close and tear down first, then prepare the
	/// destination prefab and its page script. Anchors differ between destinations.
	/// </summary>
	public void ToSettingMigrationCodePage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"OtherMenu/Prefabs/ModelChange",
			"ModelChangeSettingPanel",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<TakeOverPasswordSettingPage>();
		script.Prepare();
	}

	public void ToPlayerDetailPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"OtherMenu/Prefabs/Friend",
			"PlayerInformationPanel",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<PlayerInformationPage>();
		script.Prepare(SingletonMonoBehaviour<UserService>.Instance.Player);
	}

	public void ToOptionSettingPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var obj = Page.PreparePrefab(
			"OtherMenu/Prefabs/Option",
			"Option",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<ConfigurationPage>();
		script.Prepare();
	}

	public void ToUnitCompositePage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var obj = Page.PreparePrefab(
			"Units/Prefabs",
			"UnitList",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<UnitListPage>();
		script.Prepare(UnitListPage.Action.COMPOSITE);
	}

	public void ToPartyEditPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"Party/Prefabs",
			"PartyEdit",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<PartyEditPage>();
		script.Prepare();
	}

	public void ToUnitDressUpPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var obj = Page.PreparePrefab(
			"Units/Prefabs",
			"UnitList",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<UnitListPage>();
		script.Prepare(UnitListPage.Action.DRESS_UP);
	}

	public void ToQuestPage()
	{
		CloseAndTeardownPage();

		Page.manager.OnQuestTap();
	}

	public void ToWeekQuestPage()
	{
		CloseAndTeardownPage();

		Page.manager.OnWeekQuestClick();
	}

	public void ToFavoriteStampPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var obj = Page.PreparePrefab(
			"OtherMenu/Prefabs/Stamp",
			"StampSetting",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<StampSettingPage>();
		script.Prepare();
	}

	/// <summary>
	/// Only the popup closes here; the current page is not torn down because another popup opens
	/// over it.
	/// </summary>
	public void ToDailyMissionPopup()
	{
		Close();

		MissionPopup.OpenWithRequest(MissionPopup.ShowMissionType.DAILY);
	}

	public void ToSubStoryQuestPage()
	{
		CloseAndTeardownPage();

		Page.GoToNextPage<SubStoryChapterSelectPage>("Quest/Prefabs", "SubStoryChapterSelect")
			.Subscribe(page => page.Prepare());
	}

	public void ToUnitAwakeItemPage()
	{
		CloseAndTeardownPage();

		ItemListPage.Show(ItemListPage.ItemCategory.Awake);
	}

	public void ToRegaliaEquipPage()
	{
		CloseAndTeardownPage();

		RegaliaListPage.Show(RegaliaListPage.ListCategory.Equipment);
	}

	public void ToUnitEvolutionPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 193, 0, -193);
		var obj = Page.PreparePrefab(
			"Units/Prefabs",
			"UnitList",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<UnitListPage>();
		script.Prepare(UnitListPage.Action.EVOLUTION);
	}

	public void ToMultiMedalExchangePage()
	{
		CloseAndTeardownPage();

		ItemTradesPage.Show(ItemTradesPage.MULTI_MEDAL_PAGE_ID);
	}

	public void ToOtherItemPage()
	{
		CloseAndTeardownPage();

		ItemListPage.Show(ItemListPage.ItemCategory.Other);
	}

	public void ToRegaliaCompositePage()
	{
		CloseAndTeardownPage();

		RegaliaListPage.Show(RegaliaListPage.ListCategory.Composite);
	}

	public void ToRegaliaEvolutionPage()
	{
		CloseAndTeardownPage();

		RegaliaListPage.Show(RegaliaListPage.ListCategory.Evolution);
	}

	public void ToLockedQuestPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"Quest/Prefabs",
			"UnlockQuestAreaSelect",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<UnlockQuestAreaSelectPage>();
		script.Prepare();
	}

	public void ToGuildPage()
	{
		CloseAndTeardownPage();

		Page.manager.OnRealmTap();
	}

	public void ToQuestChapterOne()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"Quest/Prefabs",
			"MainStoryChapterAreaSelect",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<ChapterAreaSelectPage>();
		// Always opens main story chapter 1.
		script.Prepare(1);
	}

	public void ToWeeklyMissionPopup()
	{
		Close();

		MissionPopup.OpenWithRequest(MissionPopup.ShowMissionType.WEEKLY);
	}

	public void ToRealmChangePage()
	{
		CloseAndTeardownPage();

		// Uses a bottom offset of -205, where the other inset anchors use -193.
		var anchor = new Page.Anchor(0, 193, 0, -205);
		Page.GoToNextPage<RealmSelectPage>(
				"Realm/Prefabs",
				"RealmSelectPanel",
				Page.manager.L2Object,
				anchor,
				false
		).Subscribe(page => page.Prepare());
	}

	public void ToSealTowerPage()
	{
		CloseAndTeardownPage();

		var anchor = new Page.Anchor(0, 0, 0, 0);
		var obj = Page.PreparePrefab(
			"Quest/Prefabs",
			"TrialQuestChapterSelect",
			Page.manager.L2Object,
			anchor,
			false
		);
		var script = obj.GetComponent<TrialQuestChapterSelectPage>();
		script.Prepare();
	}
}
