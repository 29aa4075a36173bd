/*
 * Holds one rank row of a bonus table with its reward items, built from a general, weekly or
 * successive bonus response. Each FromResponse replaces Bonuses with a fresh list of
 * GuildBattleBonusData, then sets RankId and Title.
 */
using System.Collections.Generic;
using UnityEngine;

// ギルドバトルボーナス用データクラス
public class GuildBattleBonusRank : MonoBehaviour {
	// コンストラクタ
	public GuildBattleBonusRank() {
	}
	public GuildBattleBonusRank(API.GuildBattleBonusResponse data) {
		FromResponse(data);
	}
	public GuildBattleBonusRank(API.GuildBattleWeeklyBonusResponse data) {
		FromResponse(data);
	}
	public GuildBattleBonusRank(API.GuildBattleSuccessiveBonusResponse data) {
		FromResponse(data);
	}
	
	
	// ボーナスのリスト
	public List<GuildBattleBonusData> Bonuses { get; private set; }
	
	// ランク
	public int RankId { get; private set; }

	// ボーナスの種類について
	public string Title { get; private set; }

	// ランクのタイプ
	public int ResultId { get; private set; }

	// データをセット
	public void FromResponse(API.GuildBattleBonusResponse data) {
		Bonuses = new List<GuildBattleBonusData>();
		foreach (var bonus in data.Bonuses) {
			var rankBonus = new GuildBattleBonusData(bonus);
			Bonuses.Add(rankBonus);
		}
		RankId = data.RankId;
		Title = data.Title;
		// Only the general response sets ResultId, which GuildBattleBonusCategory filters on.
		// Weekly and successive ranks keep 0 unless an earlier call on the same instance set it.
		ResultId = data.ResultId;
	}

	public void FromResponse(API.GuildBattleWeeklyBonusResponse data) {
		Bonuses = new List<GuildBattleBonusData>();
		foreach (var bonus in data.Bonuses) {
			var rankBonus = new GuildBattleBonusData(bonus);
			Bonuses.Add(rankBonus);
		}
		RankId = data.RankId;
		Title = data.Title;
	}

	public void FromResponse(API.GuildBattleSuccessiveBonusResponse data) {
		Bonuses = new List<GuildBattleBonusData>();
		foreach (var bonus in data.Bonuses) {
			var rankBonus = new GuildBattleBonusData(bonus);
			Bonuses.Add(rankBonus);
		}
		// For successive bonuses, RankId holds the consecutive-win count, not a rank number.
		RankId = data.SuccessiveWinCount;
		Title = data.Title;
	}
}
