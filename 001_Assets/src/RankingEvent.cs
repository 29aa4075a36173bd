/*
 * BonusItem copies one reward item from a server response. RankingBonusRange groups the bonus
 * items for one rank band or percentile band together with its tier. RankingEvent builds the same
 * three-page stack as a normal event but uses the ranking top page, and it reports that it has
 * ranking results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class BonusItem
{
	public int ItemId { get; protected set; }

	public ItemType ItemType { get; protected set; }

	public int ChildMasterId { get; protected set; }

	public string Name { get; protected set; }

	/// <summary>
	/// Count is the only property that can be set from outside; the others are set only by Create.
	/// </summary>
	public int Count { get; set; }

	public Dictionary<string, object> Params { get; protected set; }

	public API.RegaliaDetailDataResponse RegaliaDetail { get; private set; }

	public static BonusItem Create(API.RewardItemResponse response)
	{
		return new BonusItem
		{
			ItemId = response.Item.Id,
			ItemType = (ItemType)response.Item.TypeId,
			ChildMasterId = response.Item.ChildMasterId,
			Name = response.Item.Name,
			Count = response.Count,
			Params = response.Item.Params,
			RegaliaDetail = response.RegaliaDetail
		};
	}
}
public class RankingBonusRange
{
	public RankingBonusRange(API.RankingBonusRangeResponse response)
	{
		this.minBorderRank = response.MinRank;
		this.maxBorderRank = response.MaxRank;
		this.minPercent = (int)response.MinPercent;
		this.maxPercent = (int)response.MaxPercent;
		this.tierId = response.TierId;
		this.tierName = response.TierName;
		// Creates one BonusItem per response item, in response order.
		this.bonusItemList = response.Items.Select((API.RewardItemResponse item) => BonusItem.Create(item)).ToList<BonusItem>();
	}

	/// <summary>
	/// Both borders are inclusive: with borders 1 and 10, ranks 1 and 10 match and rank 11 does
	/// not.
	/// </summary>
	public bool InRange(int rank)
	{
		return this.minBorderRank <= rank && rank <= this.maxBorderRank;
	}

	public bool IsPercentile
	{
		get
		{
			// When both rank borders are zero the band is a percentile band, which minPercent and
			// maxPercent describe; InRange then matches only rank 0.
			return this.minBorderRank == 0 && this.maxBorderRank == 0;
		}
	}

	public SpritePath TierSpritePath
	{
		get
		{
			// The tier name itself is used as the sprite path.
			return new SpritePath(this.tierName, null);
		}
	}

	public int minBorderRank;

	public int maxBorderRank;

	public int minPercent;

	public int maxPercent;

	public int tierId;

	public string tierName;

	public List<BonusItem> bonusItemList;
}
public class RankingEvent : EventContext
{
	public RankingEvent()
	{
	}

	public override void ChangeAfterQuestPage(MyPageManager manager, Battle.GameType gameType, Area area)
	{
		Page.Anchor anchor = new Page.Anchor(0, 0, 0, 0);
		EventSelectPage eventSelectPage = Page.PreparePagePrefab<EventSelectPage>("Quest/Prefabs/Multi", "EventSelectPanel", manager.L2Object, anchor, false);
		EventSelectPage component = eventSelectPage.GetComponent<EventSelectPage>();
		Page.stack.Push(component);
		// Same order as the normal event, but the top page is a RankingEventTopPage made from the
		// EventTopPanel prefab.
		Page.Anchor anchor2 = new Page.Anchor(0, 0, 0, 0);
		RankingEventTopPage rankingEventTopPage = Page.PreparePagePrefab<RankingEventTopPage>("Event/Prefabs", "EventTopPanel", manager.L2Object, anchor2, false);
		rankingEventTopPage.Initialize(this);
		Page.stack.Push(rankingEventTopPage);
		Page.Anchor anchor3 = new Page.Anchor(0, 0, 0, 0);
		EventAreaSelectPage eventAreaSelectPage = Page.PreparePagePrefab<EventAreaSelectPage>("Quest/Prefabs", "StageSelect", manager.L2Object, anchor3, false);
		eventAreaSelectPage.Initialize(this);
		Page.stack.Push(eventAreaSelectPage);
		StageSelectPage component2 = eventAreaSelectPage.transform.GetComponent<StageSelectPage>();
		component2.Prepare(gameType, area.Id);
	}

	public override bool HasRankingResult
	{
		get
		{
			return true;
		}
	}
}
