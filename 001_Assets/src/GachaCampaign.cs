/*
 * Wraps a campaign response. TypeId is compared against the Type enum values, and Enable checks
 * server time against the campaign window.
 */
using System;

using API;

public class GachaCampaign {
    public enum Type {
        FixedRarityUnit = 1,        // 指定キャラ出現確率UP
            FixedBonusItem = 2,     // 指定ボーナスアイテム同時獲得確率UP
            OverrideCall = 3,       // 通常ガチャレートUP
            OverrideUI = 4,         // 限定ガチャ演出UI差し替え
            SellLimit = 5,          // 排出数が決まっているキャラ
            PickupUnitRate = 6,     // ピックアップキャラ出現率アップガチャ
            PickupAttributeRate = 7, // 属性指定キャラ出現率アップガチャ
            PickupTypeRate = 8,     // 指定コストタイプ出現率アップガチャ
            PickupRealmRate = 9,    // 指定レルムキャラ出現率アップガチャ
            StartdashGacha72 = 10,  // 72スタートダッシュガチャ
    }

    public GachaCampaign(GachaCampaignResponse response) {
        Master = response;
    }

    public GachaCampaignResponse Master { get; private set; }

    public bool IsOverrideUI {
        get { return Master.TypeId == (int)Type.OverrideUI; }
    }

    /// <summary>
    /// Both bounds are inclusive: a campaign whose EndAt converts to 18:00:00 is still enabled at
    /// exactly 18:00:00.
    /// </summary>
    public bool Enable {
        get {
            var now = TimeTools.NowServerTime;
            return TimeTools.TimeAt(Master.BeginAt) <= now && now <= TimeTools.TimeAt(Master.EndAt);
        }
    }
}
