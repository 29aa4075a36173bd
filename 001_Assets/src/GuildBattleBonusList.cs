/*
 * Builds the full bonus listing from one GuildBattleBonusListResponse: first the captions, then
 * the categories in a fixed order of Win, Weekly and, only when the response carries that list,
 * Successive.
 */
using System.Collections.Generic;

public class GuildBattleBonusList {
	public GuildBattleBonusList() {
	}
	public GuildBattleBonusList(API.GuildBattleBonusListResponse response) {
		FromResponse(response);
	}
	
	// ボーナスのリスト
	public List<GuildBattleBonusCategory> BonusCategories { get; private set; }
	
	// バナーのキャプション
	public string BonusCaution { get; private set; }
	
	// 週間ボーナスのキャプション
	public string WeeklyBonusCaution { get; private set; }

	// 連勝ボーナスのキャプション
	public string SuccessiveBonusCaution { get; private set; }
	
	public void FromResponse(API.GuildBattleBonusListResponse response) {
		BonusCaution = response.BonusCaution;
		WeeklyBonusCaution = response.WeeklyBonusCaution;
		// This is only assigned when non-empty, so an empty caption keeps any earlier value, and
		// on a fresh instance it stays null.
		if (!string.IsNullOrEmpty(response.SuccessiveBonusCaution)) {
			SuccessiveBonusCaution = response.SuccessiveBonusCaution;
		}
		BonusCategories = new List<GuildBattleBonusCategory>();
		var category = new GuildBattleBonusCategory(response.Bonuses, BonusCategory.Win);
		BonusCategories.Add(category);
		var weeklyCategory = new GuildBattleBonusCategory(response.WeeklyBonuses,BonusCategory.Weekly);
		BonusCategories.Add(weeklyCategory);
		// A null successive list drops the third category, so BonusCategories ends up with two or
		// three entries.
		if(response.SuccessiveBonuses != null) {
			var successiveCategory = new GuildBattleBonusCategory(response.SuccessiveBonuses, BonusCategory.Successive);
			BonusCategories.Add(successiveCategory);
		}
	}
}
