/*
 * Entry menu for guild battle features. Prepare sets the BGM, headers, background and sub-footer,
 * then waits for asset bundles before it adds the sliding part, enables the page and slides it in.
 * Once the slide-in finishes, it re-enables the other buttons and returns the energy it took at
 * the start. Each tap handler opens a sub-page through GoToNextPage and calls that page's Prepare.
 * The ability, history and bonus handlers first send an API request and convert the response into
 * a model object, which they pass to the next page. Their Fail handlers are empty, so a failed
 * request leaves the menu as it is.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class GuildBattleMenuPage : Page
{
	public override void Prepare()
	{
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		UseBGM(PageBgm.GuildBgm);
		UseGuildHeader(isHideCurrency: false, SingletonMonoBehaviour<UserService>.Instance.Guild);
		UseBackground("Mypage/GuildCategoryBG_1");
		UseSubFooter();
		UseGuildSubHeader("ギルドバトルメニュー");
		PrepareAssetBundle().Done(delegate
		{
			PreparePart();
			// Unlike the history page, this page registers its part and marks itself prepared only
			// after the bundles load.
			Prepared();
			Enable();
			SlideInAll().Done(delegate
			{
				// Buttons are re-enabled only after the slide-in completes, so they stay
				// unavailable while the page animates in.
				Page.manager.EnableOtherButtons("6_etc");
				SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
			});
		});
	}

	public override void Teardown()
	{
		SlideOutAll().Done(delegate
		{
			Disable();
		});
	}

	private void PreparePart()
	{
		GameObject part = base.transform.Find("GuildBattleMenu").gameObject;
		// The part moves between a point 1000 units to the right of the page origin and the origin
		// itself.
		AddPart(part, base.transform.TransformPoint(new Vector3(1000f, 0f, 0f)), base.transform.TransformPoint(Vector3.zero));
	}

	public void OnUnitTap()
	{
		// The anchors differ only in the last value: -130 for party edit, -18 for art edit and 0
		// for the others.
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, -130);
		GoToNextPage<GuildBattlePartyEditPage>("Realm/Prefabs", "GuildBattlePartyEditPage", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildBattlePartyEditPage page)
		{
			page.Prepare();
		});
	}

	public void OnArtTap()
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, -18);
		GoToNextPage<GuildBattleArtEditPage>("Realm/Prefabs", "GuildBattleArtEdit", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildBattleArtEditPage page)
		{
			page.Prepare();
		});
	}

	public void OnAbilityTap()
	{
		API.Requester.StartWith(new API.GuildBattleAbilityListRequest()).Done(delegate(API.Response res)
		{
			List<GuildAbility> guildAbilities = new List<GuildAbility>();
			// The response is cast directly to GuildBattleAbilityListResponse, and each ability
			// entry is wrapped in a GuildAbility in server order.
			foreach (API.UserGuildBattleAbilityResponse userGuildBattleAbility in ((API.GuildBattleAbilityListResponse)res).UserGuildBattleAbilities)
			{
				GuildAbility item = new GuildAbility(userGuildBattleAbility);
				guildAbilities.Add(item);
			}
			// Unlike the other handlers, this one uses the two-argument GoToNextPage, with no
			// parent object or anchor.
			GoToNextPage<GuildAbilitySettingPage>("Realm/Prefabs", "GuildAbilitySettingPanel").Subscribe(delegate(GuildAbilitySettingPage page)
			{
				page.Prepare(guildAbilities);
			});
		}).Fail(delegate
		{
		});
	}

	public void OnGuildBattleTap()
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		GoToNextPage<GuildBattleSettingPage>("Realm/Prefabs", "GuildBattleSettingPage", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildBattleSettingPage page)
		{
			page.Prepare();
		});
	}

	public void OnBattleHistoryTap()
	{
		API.Requester.StartWith(new API.GuildBattleHistoryRequest()).Done(delegate(API.Response res)
		{
			API.GuildBattleHistoryResponse guildBattleHistoryResponse = (API.GuildBattleHistoryResponse)res;
			// The page is created only after the response arrives, so the history page always
			// receives a populated model here.
			GuildBattleHistory history = new GuildBattleHistory(guildBattleHistoryResponse);
			Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
			GoToNextPage<GuildBattleHistoryPage>("Realm/Prefabs", "GuildBattleHistoryPanel", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildBattleHistoryPage page)
			{
				page.Prepare(history);
			});
		}).Fail(delegate
		{
		});
	}

	public void OnBonusListTap()
	{
		API.Requester.StartWith(new API.GuildBattleBonusListRequest()).Done(delegate(API.Response res)
		{
			API.GuildBattleBonusListResponse guildBattleBonusListResponse = (API.GuildBattleBonusListResponse)res;
			GuildBattleBonusList bonusList = new GuildBattleBonusList(guildBattleBonusListResponse);
			Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
			GoToNextPage<GuildBattleRewardListPage>("Realm/Prefabs", "GuildBattleRewardListPanel", Page.manager.L2Object, anchor, false).Subscribe(delegate(GuildBattleRewardListPage page)
			{
				page.Prepare(bonusList);
			});
		}).Fail(delegate
		{
		});
	}

	public void OnMedalItemTap()
	{
		// This page is pushed onto Page.stack before it tears down, and only then is the item
		// trade page shown with arguments 3 and 0.
		Page.stack.Push(this);
		Teardown();
		ItemTradesPage.Show(3, 0);
	}
}
