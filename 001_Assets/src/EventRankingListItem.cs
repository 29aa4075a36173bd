/*
 * Renders one player row of a ranking: name, level or rank, points, realm icon, leader icon, title
 * and a placement badge. A row comes either from a ranking response (plain or score-formatted) or
 * from the current player plus the event's user data. In every case the placement goes through one
 * cascade that chooses between a text label and a top-three sprite. SetOnClick reports the stored
 * response's user id, so it relies on a response-based Prepare having run.
 */
using UnityEngine;
using System;

public class EventRankingListItem : ScrollViewItem {
	public API.RankingResponse Response { get; private set; }

	[SerializeField]
	UIButton button;

	[SerializeField]
	UI2DSprite unitIconSprite;

	[SerializeField]
	UISprite realmIconSprite;

	[SerializeField]
	UILabel nameLabel;

	[SerializeField]
	UILabel rankLabel;

	[SerializeField]
	UILabel pointLabel;

	[SerializeField]
	UISprite rankingIconSprite;

	[SerializeField]
	UISprite rankingFrameSprite;

	[SerializeField]
	UILabel rankingLabel;

	[SerializeField]
	PlayerTitleItem playerTitleItem;

	public void Prepare(API.RankingResponse response) {
		Response = response;

		nameLabel.text = response.Name;
		rankLabel.text = response.Level.ToString();
		pointLabel.text = response.Point.ToString();

		// The realm icon is optional in the prefab, and rows without it skip this step.
		if(realmIconSprite != null) {
			realmIconSprite.spriteName = RealmAssetPath.Atlas.GetIcon(response.RealmId);
		}

		LazyLoadUtility.LazyLoad(unitIconSprite, UnitAssetPath.GetIcon(response.LeaderUnitMasterId));
		PrepareRanking(response.Rank, response.Point, 0f, false);

		playerTitleItem.Prepare(new Degree(response.Degree));
	}

	public void PrepareSelf(EventContext context) {
		var user = UserService.Instance.Player;

		nameLabel.text = user.Name;
		rankLabel.text = user.Rank.ToString();

		if(realmIconSprite != null) {
			realmIconSprite.spriteName = RealmAssetPath.Atlas.GetIcon(user.RealmId);
		}

		LazyLoadUtility.LazyLoad(unitIconSprite, UserService.Instance.Player.LeaderUnit.IconPath);
		pointLabel.text = context.UserData.Point.ToString();
		// Only the own row passes real percentile values; response rows pass 0 and false, so they
		// never show a percentage.
		PrepareRanking(context.UserData.Ranking, context.UserData.Point, context.UserData.Percentile, context.UserData.IsPercentile);

		playerTitleItem.Prepare(user.Degree);
	}

	public void PrepareScoreRanking(API.RankingResponse response) {
		Response = response;

		nameLabel.text = response.Name;
		rankLabel.text = string.Format("Rank{0}", response.Level);
		// N0 groups thousands with no decimals, so 1234567 becomes "1,234,567pt" under a culture
		// that uses comma separators.
		pointLabel.text = string.Format("{0:N0}pt", response.Point);

		if(realmIconSprite != null) {
			realmIconSprite.spriteName = RealmAssetPath.Atlas.GetIcon(response.RealmId);
		}

		LazyLoadUtility.LazyLoad(unitIconSprite, UnitAssetPath.GetIcon(response.LeaderUnitMasterId));
		PrepareRanking(response.Rank, response.Point, 0f, false);

		playerTitleItem.Prepare(new Degree(response.Degree));
	}

	public void SetOnClick(Action<string> onClick) {
		if(button == null) {
			return;
		}
		button.SetOnClick(() => {
			// Response is read at click time, so the id matches the most recent Prepare.
			onClick(Response.UserId);
		});

		button.GetComponent<SoundEffectComponent>().AddMissingEvent();
	}

	/// <summary>
	/// Order matters: a negative ranking shows the counting label; zero points shows
	/// not-participating; rank 0 or a percentile above 100 shows out-of-range; then percentile
	/// text, then ranks above 3 as text, and ranks 1 to 3 as sprites. Ranking 2 with 0 points
	/// therefore shows the not-participating label, not a sprite.
	/// </summary>
	void PrepareRanking(int ranking, int point, float percentile, bool isPercentile) {
		if(ranking < 0) {
			PrepareRankingText("集計中");
		} else if(point == 0) {
			PrepareRankingText("未参加");
		} else if(ranking == 0 || percentile > 100f) {
			PrepareRankingText("圏外");
		} else if(isPercentile) {
			PrepareRankingText(string.Format("{0}％", percentile));
		} else if(ranking > 3) {
			PrepareRankingText(string.Format("{0}位", ranking));
		} else {
			PrepareRankingSprite(ranking);
		}
	}

	void PrepareRankingText(string text) {
		rankingLabel.gameObject.SetActive(true);
		rankingLabel.text = text;

		rankingIconSprite.gameObject.SetActive(false);
		// All text placements share the plain frame; only sprite placements get rank-specific
		// frames.
		rankingFrameSprite.spriteName = "EventRankFrame4";
	}

	void PrepareRankingSprite(int ranking) {
		rankingLabel.gameObject.SetActive(false);

		rankingIconSprite.gameObject.SetActive(true);
		// Ranking 2 gives sprite EventRank2 and frame EventRankFrame2.
		rankingIconSprite.spriteName = string.Format("EventRank{0}", ranking);

		rankingFrameSprite.spriteName = string.Format("EventRankFrame{0}", ranking);
	}
}
