/*
 * Guild scout menu with two buttons. One opens the scout search page. The other fetches the
 * guild's subscription list and opens a page for it. On every prepare, both buttons are enabled
 * only for members whose role is not Normal, and an overlay covers them otherwise. The prepare
 * also starts a badge refresh that copies the new-subscription count from UserService every
 * BADGE_STATUS_CHECK_SPAN seconds.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

public class ScoutPage : ObservablePage
{
	private CompositeDisposable eventResources = null;

	private CommonBadgeComponent subscriptionBadge;

	public ScoutPage() : base()
    {
    }

	protected override void PrepareOnce()
	{
		OnWillFetchResourceAsObservable().Subscribe(_ => {
			WillFetchResource();
		});

		UseGuildHeader(false);
		UseGuildSubHeader("スカウト");
		PreparePart();
		PrepareList();
		UseBackground("Mypage/GuildCategoryBG_1");

		// Disposed on teardown and set to null there, so OnDestroy does not dispose it a second
		// time.
		eventResources = new CompositeDisposable();

		OnPrepareAsObservable().Subscribe(_ => {
			PrepareBadge();
		});

		OnTeardownAsObservable().Subscribe(_ => {
			if (eventResources != null) {
				eventResources.Dispose();
				eventResources = null;
			}
		});
	}

	private void PreparePart()
	{
		var part = this.transform.Find("Scout").gameObject;
		Func<float, Vector3> posX = x => this.transform.TransformPoint(new Vector3(x, 0f, 0f));
		this.AddPart(part, posX(1000f), posX(0f));
	}

	private void PrepareList()
	{
		Transform transform = base.transform.Find("Scout/List");
		UIButton scoutSearchButton = transform.Find("1/Button").GetComponent<UIButton>();
		UIButton subsctiptionListButton = transform.Find("2/Button").GetComponent<UIButton>();

		OnPrepareAsObservable().Subscribe(_ => {
			// True for every guild role except Normal.
			bool flag = SingletonMonoBehaviour<UserService>.Instance.PlayerAsGuildMember.Role != GuildMemberRole.Normal;
			scoutSearchButton.SetEnabled(flag, true);
			subsctiptionListButton.SetEnabled(flag, true);
			scoutSearchButton.transform.Find("OverLay").gameObject.SetActive(!flag);
			subsctiptionListButton.transform.Find("OverLay").gameObject.SetActive(!flag);
		});

		scoutSearchButton.OnClickAsObservable().Subscribe(_ => {
			Page.GoToNextPage<ScoutSearchPage>("Realm/Prefabs", "ScoutSearchPanel")
			.Subscribe(delegate(ScoutSearchPage page)
			{
				page.Prepare();
			});
		});

		subsctiptionListButton.OnClickAsObservable().Subscribe(_ => {
			var request = new API.GuildSubscriptionListRequest();
			API.Requester.StartWith(request).Done(delegate(API.Response res)
			{
				var guildSubscriptionListResponse = res as API.GuildSubscriptionListResponse;
				// The same anchor is passed to GoToNextPage when ScoutSearchPage opens its result
				// list.
				var anchor = new Page.Anchor(0, -68, 0, 0);
				List<SubscriptionInformation> subscriptionList = guildSubscriptionListResponse.Subscriptions
					.Select(s => new SubscriptionInformation(s))
					.ToList();
				Page.GoToNextPage<GuildParticipationApplicationListPage>("Realm/Prefabs", "GuildParticipationApplicationListPanel", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildParticipationApplicationListPage page)
				{
					page.Prepare(subscriptionList);
				});
			}).Fail(delegate(API.Response res)
			{
				var errorResponse = (API.ErrorResponse)res;
				// Code 1002 clears the cached guild and moves to the guild select page. Every
				// other error code is ignored.
				if (errorResponse.Code == 1002)
				{
					SingletonMonoBehaviour<UserService>.Instance.Guild = null;
					Page.manager.PrepareGuildSelectPage();
				}
			});
		});
	}

	private void WillFetchResource()
	{
	}

	private void PrepareBadge()
	{
		this.UpdateBadge();
		// AddTo binds the interval subscription to the page GameObject, so it ends only when that
		// object is destroyed, not on teardown.
		Observable.Interval(TimeSpan.FromSeconds((double)Page.BADGE_STATUS_CHECK_SPAN)).Subscribe(delegate(long _)
		{
			this.UpdateBadge();
		}).AddTo(base.gameObject);
	}

	private void UpdateBadge()
	{
		this.SubscriptionBadge.Count = SingletonMonoBehaviour<UserService>.Instance.Badge.NewGuildSubscriptionCount;
	}

	public CommonBadgeComponent SubscriptionBadge
	{
		get
		{
			// On first access it finds the badge through an absolute path under the "L2" object
			// and adds a new CommonBadgeComponent there. Later accesses reuse the cached instance.
			return this.subscriptionBadge ?? (this.subscriptionBadge = GameObject.Find("L2").transform.Find("ScoutPanel/Scout/List/2/Button/CommonBadge").gameObject.AddComponent<CommonBadgeComponent>());
		}
	}

	void OnDestroy()
	{
		if (eventResources != null)
		{
			eventResources.Dispose();
		}
	}
}
