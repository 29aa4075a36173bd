/*
 * Wraps an ability record with a level and an awake requirement for one unit, and caches values
 * derived from it. Both constructors and both FromResponse overloads store the level, awake count
 * and record, then call UpdateCache, which recomputes the timing, parameter map and status effect
 * name. Setting Level or Ability through their public setters does not refresh those cached
 * values. Level 0 counts as locked and switches the icon to sprite id 0.
 */
using Promises;
using UnityEngine;

/// <summary>
/// ユニットアビリティ
/// </summary>
public class UnitAbility : IUnitAbilityEffect {

    public UnitAbility() {
    }

    public UnitAbility(API.AbilityResponse response) {
        FromResponse(response);
    }

    public UnitAbility(API.UnitAbilityResponse response) {
        FromResponse(response);
    }

    /// <summary>レベル</summary>
    public int Level { get; set; }

    /// <summary>解放覚醒数</summary>
    public int RequiredAwakeCount { get; set; }

    /// <summary>アビリティ情報</summary>
    public API.AbilityResponse Ability { get; set; }

    /// <summary>発動タイミング種別ID</summary>
    public AbilityTiming TimingId { get; private set; }

    /// <summary>基礎パラメータマスタ</summary>
    public BattleParamKeyMap ParamMap { get; private set; }

    /// <summary>ステータス効果名</summary>
    public string StatusEffectName { get; private set; }

    /// <summary>未解放か</summary>
    public bool IsLocked { get { return this.Level == 0; } }

    /// <summary>
    /// ステータスを表示するか
    /// </summary>
    public bool IsShowStatus { get { return this.Ability.IsShowStatusParam == 1; } }

    /// <summary>
    /// 更新する
    /// </summary>
    public void FromResponse(API.UnitAbilityResponse response) {
        this.Level = response.Level;
        this.RequiredAwakeCount = response.RequiredAwakeCount;
        this.Ability = response.Ability;

        this.UpdateCache();
    }

    public void FromResponse(API.AbilityResponse response) {
        // A bare ability record has no per-unit level, so it is treated as unlocked at level 1
        // with no awake requirement.
        this.Level = 1;
        this.RequiredAwakeCount = 0;
        this.Ability = response;

        this.UpdateCache();
    }

    /// <summary>
    /// Must run after Ability and Level are assigned, because every cached value reads them;
    /// StatusEffectName is built from the level at the time of the call.
    /// </summary>
    private void UpdateCache() {
        this.TimingId = (AbilityTiming)this.Ability.TimingId;
        this.ParamMap = new BattleParamKeyMap(this.Ability.BaseParamMap);

        this.StatusEffectName = "{0} Lv{1}".F(this.Ability.Name, this.Level);
    }

    /// <summary>
    /// アイコンのスプライト名
    /// </summary>
    public string SpriteName { get {
        // All locked abilities share sprite id 0 rather than their own id; for example, Ability.Id
        // 12 gives 0 at Level 0 and 12 at Level 2.
        int spriteId = this.IsLocked ? 0 : this.Ability.Id;
        return "items/abilityicon/ability/{0}".F(spriteId);
    } }

    public SpritePath StatusEffectIconPath { get {
        return new SpritePath(SpriteName, null);
    } }

    public UnitTargetType TargetType { get { return (UnitTargetType)this.Ability.TargetId; } }
}
