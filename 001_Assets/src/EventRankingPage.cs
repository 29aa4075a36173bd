/*
 * Event ranking page that hooks into page lifecycle events once. On resource fetch it queues asset
 * bundles for the player's leader icon and both lists; on activation it fills the own row and both
 * lists; on teardown it tears the lists down. Arriving through a back transition skips the rebuild
 * on activation. Tapping a player row loads that player's details and pushes the player
 * information page, and a flag set around that teardown keeps the lists from being cleared.
 */
using System;
using UnityEngine;
using UniRx;

public class EventRankingPage : EventPageBase {
	public EventContext Context { get; private set; }

	[SerializeField]
	EventRankingListItem selfRankingItem;

	[SerializeField]
	EventRankingList rankingList;

	[SerializeField]
	EventRankingBonusList rankingBonusList;

	bool isBackTransition;
	bool isPushTransition;

	public static EventRankingPage CreatePage(GameObject parentObject) {
		var anchor = new Page.Anchor(0, 0, 0, 0);
		var transform = Page.PreparePrefab("Event/Prefabs", "EventRankingPanel", parentObject, anchor, false);
		return transform.GetComponent<EventRankingPage>();
	}

	public void Prepare(EventContext context) {
		// The context is assigned before Prepare because the lifecycle handlers read it.
		Context = context;

		Prepare();
	}

	protected override void PrepareOnce() {
		UseEventBackground(Context.ChapterId);
		UseEventBgm(Context.ChapterId);

		HideHeader();
		UseFooter(Page.FooterPosition.Visible);
		UseSubFooter();

		OnPrepareAsObservable()
			.Subscribe(_ => {
				// Captured on prepare and read again on activation to decide whether to rebuild.
				isBackTransition = Page.IsBackTransition;
			});

		OnWillFetchResourceAsObservable()
			.Subscribe(_ => {
				UseEventBackground(Context.ChapterId);
				UseEventBgm(Context.ChapterId);

				var iconAssetBundle = UnitAssetPath.GetIconAssetBundle(UserService.Instance.PrimaryParty.Leader.MasterId);
				ResourceService.Instance.WillFetch(iconAssetBundle);

				// Each list is initialized before its WillFetchAssetBundles call, since that call
				// reads the context.
				rankingList.Initialize(Context);
				rankingList.WillFetchAssetBundles();

				rankingBonusList.Initialize(Context);
				rankingBonusList.WillFetchAssetBundles();
			});

		OnActivateAsObservable()
			.Subscribe(_ => {
				if(isBackTransition) {
					return;
				}

				selfRankingItem.PrepareSelf(Context);
				rankingBonusList.Prepare();
				rankingList.Prepare();
			});

		OnSlideInAllAsObservable()
			.Subscribe(_ => {
				rankingList.OnClickUserAsObservable()
					.Subscribe(OnClickUser)
					.DisposeWhenTeardown(this);
			});

		OnTeardownAsObservable()
			.Subscribe(_ => {
				if(isPushTransition) {
					return;
				}

				rankingBonusList.Teardown();
				rankingList.Teardown();
			});

		OnSlideOutAllAsObservable()
			.Subscribe(_ => {
			});
	}

	void OnClickUser(string userId) {
		var request = new API.PlayerDetailRequest();
		request.Id = userId;
		request.StartWithAsObservable<API.PlayerDetailResponse>()
			.Subscribe((res) => {
				Page.stack.Push(this);
				// The flag is true only during this Teardown call, so the teardown handler leaves
				// both lists intact; it is reset right after so later teardowns clear them.
				isPushTransition = true;
				Teardown();
				isPushTransition = false;

				var detail = new PlayerDetail(res);
				var anchor = new Page.Anchor(0, 0, 0, 0);
				var transform = Page.PreparePrefab("OtherMenu/Prefabs/Friend", "PlayerInformationPanel", Page.manager.L2Object, anchor, false);
				var playerInformationPage = transform.GetComponent<PlayerInformationPage>();
				playerInformationPage.Prepare(detail, true);
			});
	}
}
