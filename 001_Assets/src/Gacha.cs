/*
 * Gacha models one draw banner built from a server response: its cost, pay type, position,
 * schedule, campaigns and optional free-release time. IsFree selects between two cost modes, free
 * gacha points charged per draw or a wallet charged once, and ComputeMaxTryCount, ComputeCost and
 * HasEnoughCost all follow that split. Availability combines an optional begin time and an
 * optional end time. An enabled override campaign can swap the UI interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Gacha
{
	public const int NORMAL_ID = 1;

	public static readonly int MAX_COUNT = 10;

	/// <summary>
	/// Built once from the override campaign and reused on later reads of Interface.
	/// </summary>
	private GachaInterface cachedOverridedInterface;

	public Gacha(User player, API.GachaResponse response)
	{
		this.Player = player;
		this.Id = response.Id;
		this.Name = response.Name;
		this.Description = response.Description;
		this.Cost = response.Cost;
		this.CostName = response.CostName;
		this.IsFree = response.Free;
		this.PayType = (GachaPayType)response.PayType;
		this.PositionType = (GachaPositionType)response.PositionTypeId;
		this.DropNum = response.DropNum;
		this.Spotlight = response.Spotlight;
		this.BaseInterface = new GachaInterface(response.Interface);
		this.Campaigns = new List<GachaCampaign>();
		foreach (API.GachaCampaignResponse gachaCampaign in response.Campaigns)
		{
			GachaCampaign item = new GachaCampaign(gachaCampaign);
			this.Campaigns.Add(item);
		}
		this.BeginAt = TimeTools.TimeAt(response.BeginAt);
		this.EndAt = TimeTools.TimeAt(response.EndAt);
		this.ButtonPopup = response.ButtonPopup;
		// A zero or negative value leaves FreeReleasedAt null, so IsFreeRelease is false.
		if (response.FreeReleasedAt > 0)
		{
			this.FreeReleasedAt = new long?((long)response.FreeReleasedAt);
		}
	}

	public User Player { get; private set; }

	public int Id { get; private set; }

	public string Name { get; private set; }

	public string Description { get; private set; }

	public int Cost { get; private set; }

	public string CostName { get; private set; }

	public bool IsFree { get; private set; }

	public GachaPayType PayType { get; private set; }

	public GachaPositionType PositionType { get; private set; }

	public GachaInterface BaseInterface { get; private set; }

	public List<GachaCampaign> Campaigns { get; private set; }

	public int DropNum { get; private set; }

	public bool Spotlight { get; private set; }

	public DateTime BeginAt { get; private set; }

	public DateTime EndAt { get; private set; }

	public string ButtonPopup { get; private set; }

	public long? FreeReleasedAt { get; private set; }

	public GachaInterface Interface
	{
		get
		{
			IEnumerable<GachaCampaign> campaigns = this.Campaigns;
			// Only the first campaign with IsOverrideUI counts. If that campaign is not enabled,
			// the base interface is used even when a later override campaign is enabled.
			GachaCampaign gachaCampaign = campaigns.FirstOrDefault((GachaCampaign campaign) => campaign.IsOverrideUI);
			if (gachaCampaign != null && gachaCampaign.Enable)
			{
				if (this.cachedOverridedInterface == null)
				{
					this.cachedOverridedInterface = new GachaInterface(gachaCampaign.Master.OverridedInterface);
				}
				return this.cachedOverridedInterface;
			}
			return this.BaseInterface;
		}
	}

	public int ComputeMaxTryCount()
	{
		if (this.IsFree)
		{
			// Free mode divides the points by the cost and caps the result at MAX_COUNT. For
			// example, 35 points at cost 10 give 3, and 500 points give 10.
			int val = SingletonMonoBehaviour<UserService>.Instance.Player.FreeGachaPoint / this.Cost;
			return Mathf.Min(val, Gacha.MAX_COUNT);
		}
		int count = SingletonMonoBehaviour<UserService>.Instance.Player.Wallet.Count;
		// Paid mode returns MAX_COUNT when the wallet covers one cost. Otherwise the wallet is
		// below cost, the integer division gives 0, and the result is 0.
		if (count >= this.Cost)
		{
			return Gacha.MAX_COUNT;
		}
		int num = count / this.Cost;
		return (num >= 1) ? 1 : 0;
	}

	public static Gacha FindByPositionType(GachaPositionType positionType)
	{
		if (positionType == GachaPositionType.Normal)
		{
			// The Normal position always maps to gacha Id 1, and the method returns null when the
			// map lacks that Id.
			if (!SingletonMonoBehaviour<UserService>.Instance.GachaMap.ContainsKey(1))
			{
				return null;
			}
			return SingletonMonoBehaviour<UserService>.Instance.GachaMap[1];
		}
		else
		{
			List<Gacha> list = SingletonMonoBehaviour<UserService>.Instance.GachaMap.Values.ToList<Gacha>();
			// Other positions return the first match in the map's value order, or null.
			return list.FirstOrDefault((Gacha gacha) => gacha.PositionType == positionType);
		}
	}

	public int ComputeCost(int count)
	{
		// Free draws are charged per draw: cost 10 for 3 draws is 30. Paid draws are charged Cost
		// once, whatever the count.
		if (this.IsFree)
		{
			return this.Cost * count;
		}
		return this.Cost;
	}

	public bool HasEnoughCost(int count)
	{
		int num = this.ComputeCost(count);
		if (this.IsFree)
		{
			return num <= this.Player.FreeGachaPoint;
		}
		return num <= this.Player.Wallet.Count;
	}

	public bool IsEnable
	{
		get
		{
			// With no begin time set the gacha counts as begun, and with no end time it never
			// ends. An EndAt equal to the current time already counts as ended.
			return this.IsBegan && !this.IsEnded;
		}
	}

	private bool IsBegan
	{
		get
		{
			return !this.HasBeginAt || this.BeginAt <= TimeTools.NowServerTime;
		}
	}

	private bool IsEnded
	{
		get
		{
			return this.HasEndAt && this.EndAt <= TimeTools.NowServerTime;
		}
	}

	public bool HasBeginAt
	{
		get
		{
			// A time equal to the Unix epoch in local time marks this bound as unset.
			return DateTime.Compare(this.BeginAt, TimeTools.UNIX_EPOCH.ToLocalTime()) != 0;
		}
	}

	public bool HasEndAt
	{
		get
		{
			return DateTime.Compare(this.EndAt, TimeTools.UNIX_EPOCH.ToLocalTime()) != 0;
		}
	}

	public bool HasCost
	{
		get
		{
			return this.Cost > 0;
		}
	}

	public bool IsSingle
	{
		get
		{
			return this.DropNum == 1;
		}
	}

	public bool IsFreeRelease
	{
		get
		{
			return this.FreeReleasedAt != null;
		}
	}

	public int? FreeReleaseRestSeconds
	{
		get
		{
			if (this.IsFreeRelease)
			{
				// Gives the seconds left until the release time, which become negative once it has
				// passed; FreeReleased is true from zero on.
				return new int?((int)(this.FreeReleasedAt.Value - TimeTools.UnixTime()));
			}
			return null;
		}
	}

	public bool FreeReleased
	{
		get
		{
			if (!this.IsFreeRelease)
			{
				return false;
			}
			int? freeReleaseRestSeconds = this.FreeReleaseRestSeconds;
			return freeReleaseRestSeconds != null && freeReleaseRestSeconds.Value <= 0;
		}
	}

	public string FreeReleaseRestText
	{
		get
		{
			int? freeReleaseRestSeconds = this.FreeReleaseRestSeconds;
			if (!this.IsFreeRelease || freeReleaseRestSeconds == null)
			{
				return string.Empty;
			}
			string result = string.Empty;
			// Only a positive remaining time produces text, formatted as hours:minutes:seconds
			// with the hours not wrapped. For example, 3725 gives 1:02:05 and 90000 gives
			// 25:00:00.
			if (freeReleaseRestSeconds.Value > 0)
			{
				int num = freeReleaseRestSeconds.Value / 3600;
				int num2 = freeReleaseRestSeconds.Value / 60 % 60;
				int num3 = freeReleaseRestSeconds.Value % 60;
				result = string.Format("無料コールまであと{0}:{1:D2}:{2:D2}", num, num2, num3);
			}
			return result;
		}
	}

	public enum ResultState
	{
		None,
		New,
		Awake,
		NewAwake
	}
}
