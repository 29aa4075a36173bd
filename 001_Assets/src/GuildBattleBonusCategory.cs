/*
 * Groups bonus ranks under one category. There is one constructor and one FromResponse overload
 * for each of the three response list types, and every call replaces BonusRankList with a new
 * list. Only the general bonus list is filtered; the weekly and successive lists keep every entry.
 */
using System.Collections.Generic;

// ギルドバトルボーナスリスト用データクラス
public class GuildBattleBonusCategory {
	// コンストラクタ
	public GuildBattleBonusCategory() {
	}
	public GuildBattleBonusCategory(List<API.GuildBattleBonusResponse> list, BonusCategory category) {
		FromResponse(list, category);
	}
	/// <summary>
	/// The default category arguments let weekly and successive lists be wrapped without naming
	/// their category.
	/// </summary>
	public GuildBattleBonusCategory(List<API.GuildBattleWeeklyBonusResponse> list, BonusCategory category = BonusCategory.Weekly) {
		FromResponse(list, category);
	}
	public GuildBattleBonusCategory(List<API.GuildBattleSuccessiveBonusResponse> list, BonusCategory category = BonusCategory.Successive) {
		FromResponse(list, category);
	}
	
	// ボーナスリスト
	public List<GuildBattleBonusRank> BonusRankList { get; private set; }
	
	// ボーナスのタイプ
	public BonusCategory Category { get; private set; }

	public void FromResponse(List<API.GuildBattleBonusResponse> data, BonusCategory category) {
		Category = category;
		BonusRankList = new List<GuildBattleBonusRank>();
		foreach (var bonus in data) {
			var rankBonus = new GuildBattleBonusRank(bonus);
			// A rank is kept only when its ResultId equals the category value minus one. For
			// example, a category whose value is 2 keeps only the ranks with ResultId 1.
			if(rankBonus.ResultId == (int)Category - 1) {
				BonusRankList.Add(rankBonus);
			}
		}
	}

	public void FromResponse(List<API.GuildBattleWeeklyBonusResponse> data, BonusCategory category) {
		Category = category;
		BonusRankList = new List<GuildBattleBonusRank>();
		foreach (var bonus in data) {
			var rankBonus = new GuildBattleBonusRank(bonus);
			BonusRankList.Add(rankBonus);
		}
	}

	public void FromResponse(List<API.GuildBattleSuccessiveBonusResponse> data, BonusCategory category) {
		Category = category;
		BonusRankList = new List<GuildBattleBonusRank>();
		foreach (var bonus in data) {
			var rankBonus = new GuildBattleBonusRank(bonus);
			BonusRankList.Add(rankBonus);
		}
	}
}
