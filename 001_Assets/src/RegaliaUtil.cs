/*
 * Collects regalia helpers: equipment change requests, icon and background sprite names, effect
 * text and level labels. EquipRegalia wraps AddRegaliaEquipRequest in an observable. The request
 * sends the unit's slot list with one slot replaced, and its Done handler pushes the returned
 * user, regalia and unit data into UserService.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using API;

public static class RegaliaUtil
{
    public static class LabelColor
    {
        public static readonly Color NormalLevel = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
        public static readonly Color MaxLevel = new Color32(0xFF, 0xC8, 0x50, 0xFF);
        public static readonly Color NextLevel = new Color32(0x23, 0xFF, 0xAA, 0xFF);
    }

    //==========================================
    // -- functions --
    //==========================================

    // 装備変更をリクエスト
    public static IObservable<UniRx.Unit> EquipRegalia(Unit unit, int index, Regalia regalia)
    {
        // Observable.Create defers the work, so each subscription builds and sends a new request.
        return UniRx.Observable.Create<UniRx.Unit>(observer =>
        {
            var requester = new Requester();
            AddRegaliaEquipRequest(requester, unit, index, regalia);

            return requester.StartAsObservable().Subscribe(observer);
        });
    }

    /// <summary>
    ///     解放ページレリック装備リクエスト
    /// </summary>
    public static Requester AddRegaliaEquipRequest(Requester requester, Unit unit, int index, Regalia regalia)
    {
        // Converted to objects in a new list, so a slot can hold null and the unit's own list
        // stays unchanged; index must be within that list.
        var regaliaIds = unit.RegaliaIds.ConvertAll<object>(id => id);
        regaliaIds[index] = (regalia == null ? (object)null : (object)regalia.Id);

        var request = new RegaliaEquipRequest
        {
            UnitId = unit.Id,
            RegaliaIds = regaliaIds
        };

        // UserService is refreshed only from the server's response, not from the local change
        // above.
        requester.Add(request).Done((res) =>
        {
            var response = (RegaliaEquipResponse)res;
            {
                SingletonMonoBehaviour<UserService>.Instance.UpdateFromResponse(response.Updates);
                SingletonMonoBehaviour<UserService>.Instance.UpdateRegaliaFromResponse(response.UpdateRegalias);
                SingletonMonoBehaviour<UserService>.Instance.UpdateUnitsFromResponses(response.UpdateUnits);
            }
        });

        return requester;
    }

    // サムネイル画像へのパスを取得
    public static SpritePath GetIconPath(RegaliaMasterData master)
    {
        // Master icons always use quality 1.
        return GetIconPath(master.TypeId, 1);
    }
    public static SpritePath GetIconPath(int typeId, int qualityId)
    {
        // Type 3, quality 2 gives "Items/Regalia/3_2".
        string assetBundlePath = string.Format("Items/Regalia/{0}_{1}", typeId, qualityId);
        return new SpritePath(assetBundlePath, null);
    }

    public static SpritePath GetIconPath(Dictionary<string, object> hash)
    {
        if (hash == null) { return SpritePath.Empty; }

        // Missing keys fall back to type 0 and quality 1.
        int typeId = hash.CastGetValue<int>("type_id", 0);
        int qualityTypeId = hash.CastGetValue<int>("quality_type_id", 1);
        return GetIconPath(typeId, qualityTypeId);
    }

    public static string GetIconAssetBundlePath(Dictionary<string, object> hash)
    {
        return GetIconPath(hash).AssetPath.ToLower();
    }

    // サムネイル背景画像名を取得
    public static string GetIconBackgroundSprite(int rarityId)
    {
        // A rarity outside 1 to 6 falls back to 1, so 0 gives "RegaliaBG1".
        if (rarityId < 1 || 6 < rarityId) { rarityId = 1; }
        return string.Format("RegaliaBG{0}", rarityId);
    }

    // メイン効果の説明文を生成
    public static string GenerateMainEffectLabel(RegaliaMainEffect mainEffect, RegaliaEffectMasterDataResponse master)
    {

        // Null means no label: either no master or a blank format.
        if (master == null) { return null; }
        if (master.EffectFormat.IsBlank()) { return null; }

        // The effect's value for the master's parameter id fills {0} of the format.
        float value = mainEffect.ParamMap.GetValueObject((BattleParamKey)master.EffectParamId);
        return string.Format(master.EffectFormat, value);
    }

    public static UILabel SetRegaliaLevel(this UILabel source, Regalia regalia)
    {
        // Max level uses the MaxLevel color, and any other level uses NormalLevel.
        source.color = regalia.IsMaxLevel ? LabelColor.MaxLevel : LabelColor.NormalLevel;
        source.text = regalia.Level.ToString();
        return source;
    }

    public static string EvolutionCountLabel(int evolutionCount)
    {
        return string.Format("+{0}", evolutionCount);
    }
}
