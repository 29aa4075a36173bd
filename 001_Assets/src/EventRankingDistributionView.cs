/*
 * Fills an event ranking-distribution view from the context's user data and a distribution data
 * asset loaded by name. Prepare sets the rank and point labels, then sets the background,
 * positions the user icon and spawns one arrow per bonus range. It runs once per cycle until
 * Teardown destroys the arrows and clears the prepared flag. WillFetchAssetBundles requests the
 * same asset name ahead of loading.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventRankingDistributionView : MonoBehaviour {
	public EventContext Context { get; private set; }

	[SerializeField]
	UI2DSprite backgroundSprite;

	[SerializeField]
	GameObject userIconObject;

	[SerializeField]
	Transform arrowsTransform;

	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UILabel pointLabel;

	[SerializeField]
	UILabel nextBorderPointLabel;

	[SerializeField]
	GameObject arrowPrefab;

	RankingDistributionData data;
	bool isPrepared;
	/// <summary>
	/// Spawned arrows are kept here so Teardown can destroy them.
	/// </summary>
	readonly List<GameObject> arrowObjects = new List<GameObject>();

	public void Initialize(EventContext context) {
		Context = context;
	}

	public void Prepare() {
		if(isPrepared) {
			return;
		}

		rankLabel.text = Context.UserData.RankText;
		pointLabel.text = Context.UserData.PointText;
		nextBorderPointLabel.text = Context.UserData.NextBorderPointText;

		// If this load returns null, the labels are still set but the background, icon and arrows
		// are skipped, and the view still counts as prepared.
		data = ResourceService.Instance.LoadScriptableObject<RankingDistributionData>(Context.DistributionDataName);
		if(data != null) {
			backgroundSprite.sprite2D = data.backgroundSprite;


			PrepareUserIcon();
			PrepareArrows();
		}

		isPrepared = true;
	}

	public void Teardown() {
		foreach(var arrowObject in arrowObjects) {
			Destroy(arrowObject);
		}
		arrowObjects.Clear();
		data = null;
		isPrepared = false;
	}

	public void WillFetchAssetBundles() {
		ResourceService.Instance.WillFetch(Context.DistributionDataName);
	}

	void PrepareUserIcon() {
		userIconObject.SetActive(false);

		var ranking = Context.UserData.Ranking;
		var percentile = Context.UserData.Percentile;

		if(ranking < 0) {
			return;
		}

		// A ranking of zero or a percentile above 100 leaves the icon hidden.
		if(ranking == 0 || percentile > 100f) {
			return;
		}

		// Picks the first range containing the percentile, inclusive at both ends, or -1 if none;
		// e.g. 5 with ranges 0–5 and 5–10 gives index 0.
		var bonusRangeIndex = Context.PercentileRankingBonusRangeList.FindIndex((x) => {
			return x.minPercent <= percentile && percentile <= x.maxPercent;
		});

		if(data.HasIconPosition(bonusRangeIndex)) {
			userIconObject.SetActive(true);
			userIconObject.transform.localPosition = data.iconPositions[bonusRangeIndex];
		} else {
			userIconObject.SetActive(false);
		}
	}

	void PrepareArrows() {
		for(int i = 0; i < Context.PercentileRankingBonusRangeList.Count; ++i) {
			// Arrows are created in range order, and creation stops at the first index with no
			// arrow position.
			if(!data.HasArrowPosition(i)) {
				break;
			}

			var bonusRange = Context.PercentileRankingBonusRangeList[i];
			var pos = data.arrowPositions[i];

			var arrowGO = NGUITools.AddChild(arrowsTransform.gameObject, arrowPrefab);
			arrowObjects.Add(arrowGO);

			// 位置をセット
			arrowGO.transform.localPosition = pos;

			var arrow = arrowGO.GetComponent<RankingDistributionArrow>();
			arrow.Prepare(bonusRange);
		}
	}
}
