/*
 * Builds a Fukubukuro from its response and the full list of item responses. ItemsMap keeps only
 * the items whose FukubukuroId matches this Id, keyed by item Id. Enable checks the current server
 * time against the begin and end times, and BackgroundAssetPath derives a sprite path from the Id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fukubukuro
{
	public Fukubukuro(API.FukubukuroResponse response, List<API.FukubukuroItemResponse> itemResponses)
	{
		this.Id = response.Id;
		this.Name = response.Name;
		this.BeginAt = response.BeginAt;
		this.EndAt = response.EndAt;
		this.Bgm = response.Bgm;
		// itemResponses must not be null; items that belong to other Fukubukuro are skipped here.
		List<API.FukubukuroItemResponse> list = itemResponses.FindAll((API.FukubukuroItemResponse x) => x.FukubukuroId == this.Id);
		if (this.ItemsMap == null || list.Count == 0)
		{
			this.ItemsMap = new Dictionary<int, FukubukuroItem>();
		}
		foreach (API.FukubukuroItemResponse fukubukuroItemResponse in list)
		{
			// A repeated item Id updates the existing entry, so the last response for that Id
			// wins.
			if (this.ItemsMap.ContainsKey(fukubukuroItemResponse.Id))
			{
				this.ItemsMap[fukubukuroItemResponse.Id].UpdateFromResponse(fukubukuroItemResponse);
			}
			else
			{
				FukubukuroItem fukubukuroItem = new FukubukuroItem();
				fukubukuroItem.UpdateFromResponse(fukubukuroItemResponse);
				this.ItemsMap[fukubukuroItemResponse.Id] = fukubukuroItem;
			}
		}
	}

	public int Id { get; private set; }

	public string Name { get; private set; }

	public int BeginAt { get; private set; }

	public int EndAt { get; private set; }

	public string Bgm { get; private set; }

	public Dictionary<int, FukubukuroItem> ItemsMap { get; private set; }

	public bool Enable
	{
		get
		{
			DateTime nowServerTime = TimeTools.NowServerTime;
			// Both bounds are inclusive, so the bag is enabled at exactly BeginAt and at exactly
			// EndAt.
			return TimeTools.TimeAt(this.BeginAt) <= nowServerTime && nowServerTime <= TimeTools.TimeAt(this.EndAt);
		}
	}

	public string BackgroundAssetPath
	{
		get
		{
			return string.Format("Sprites/Background/Fukubukuro/{0}", this.Id);
		}
	}
}
