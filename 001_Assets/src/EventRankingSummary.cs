/*
 * Shows the player's event rank text and tier on a summary panel and exposes the ranking button's
 * clicks. While the event is counting, the button is disabled and the tier area shows a text label
 * instead of the sprite.
 */
using System;
using UnityEngine;
using UniRx;

public class EventRankingSummary : MonoBehaviour {
	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UIButton rankingButton;

	[SerializeField]
	UI2DSprite tierNameSprite;

	[SerializeField]
	GameObject tierEmptyObject;

	public void Prepare(EventContext context) {
		PrepareRankLabel(context);
		PrepareTierName(context);

		if(context.InCounting) {
			rankingButton.isEnabled = false;
		} else {
			rankingButton.isEnabled = true;
		}
	}

	void PrepareRankLabel(EventContext context) {
		rankLabel.text = context.UserData.RankText;
	}

	void PrepareTierName(EventContext context) {
		if(tierNameSprite == null) {
			return;
		}

		// Counting or a negative ranking shows the counting text, a null tier name shows the none
		// text, and otherwise the tier sprite is loaded lazily.
		if(context.InCounting || context.UserData.Ranking < 0) {
			PrepareTierNameLabel("集計中");
		} else if(context.UserData.TierName == null) {
			PrepareTierNameLabel("なし");
		} else {
			PrepareTierNameSprite(context.UserData.TierSpritePath);
		}
	}

	void PrepareTierNameLabel(string text) {
		// The sprite and the empty object are toggled as a pair, so only one of them shows.
		tierNameSprite.gameObject.SetActive(false);
		tierEmptyObject.SetActive(true);

		var tierLabel = tierEmptyObject.GetComponent<UILabel>();
		// The label is optional; its text is set only when the component exists, though the object
		// is shown either way.
		if(tierLabel != null) {
			tierLabel.text = text;
		}
	}

	void PrepareTierNameSprite(SpritePath spritePath) {
		tierNameSprite.gameObject.SetActive(true);
		tierEmptyObject.SetActive(false);

		LazyLoadUtility.LazyLoad(tierNameSprite, spritePath);
	}

	public IObservable<UniRx.Unit> OnClickRankingAsObservable() {
		return rankingButton.OnClickAsObservable();
	}
}
