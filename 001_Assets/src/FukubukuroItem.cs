/*
 * FukubukuroItem is a mutable item of a Fukubukuro whose fields are all filled by
 * UpdateFromResponse, including FukubukuroItemReward objects built from the response rewards.
 * IconAssetPath derives the icon sprite path from the Id.
 */
using System.Collections.Generic;
using UnityEngine;

public class FukubukuroItem
{
	public FukubukuroItem()
	{
	}

	public int Id { get; private set; }

	public int FukubukuroId { get; private set; }

	public string Name { get; private set; }

	public string TabName { get; private set; }

	public int LimitCount { get; private set; }

	public int Cost { get; private set; }

	public List<FukubukuroItemReward> Rewards { get; private set; }

	public string Label { get; private set; }

	public bool Buyable { get; private set; }

	public void UpdateFromResponse(API.FukubukuroItemResponse response)
	{
		this.Id = response.Id;
		this.FukubukuroId = response.FukubukuroId;
		this.Name = response.Name;
		this.TabName = response.TabName;
		this.LimitCount = response.LimitCount;
		this.Cost = response.Cost;
		this.Label = response.Label;
		this.Buyable = response.Buyable;
		// Rewards is rebuilt on every call, so repeated updates replace the list rather than
		// append to it; before the first call it is null.
		this.Rewards = new List<FukubukuroItemReward>();
		foreach (API.FukubukuroItemRewardResponse response2 in response.Rewards)
		{
			this.Rewards.Add(new FukubukuroItemReward(response2));
		}
	}

	public string IconAssetPath
	{
		get
		{
			return string.Format("Sprites/Fukubukuro/Icon/{0}", this.Id);
		}
	}
}
