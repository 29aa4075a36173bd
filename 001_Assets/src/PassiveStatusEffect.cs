/*
 * Gathers a unit's passive sources into one flat list of StatusEffectContent: leader skill,
 * abilities, guild facility and guild battle effects, and regalia. It then splits that list into
 * one summary per timing. The required order is to add all sources first and then call
 * PrepareCache. PrepareCache makes each summary pick out its own content type and aggregates
 * unconditionally. Later RefreshCache calls re-check activation conditions and re-aggregate only
 * the summaries whose active set changed. CreateFromAbilityEffect maps an ability's timing id to
 * the matching content type.
 */
using System.Collections.Generic;
using UnityEngine;
using static Unit.Attribute;

/// <summary>
/// パッシブの効果反映クラス.
/// </summary>
public class PassiveStatusEffect
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PassiveStatusEffect"/> class.
    /// </summary>
    /// <param name="unit">Unit.</param>
    public PassiveStatusEffect(BattleUnit unit)
    {
        // Every summary starts empty and holds nothing until PrepareCache copies its contents out
        // of StatusEffectList.
        Unit = unit;
        StatusEffectList = new List<StatusEffectContent>();
        Common = new CommonStatusEffect();
        Damaging = new DamagingStatusEffect();
        Guard = new GuardStatusEffect();
        Dying = new DyingStatusEffect();
        WaitTurn = new WaitTurnStatusEffect();
        AttackTurn = new AttackTurnStatusEffect();
        MoveWave = new MoveWaveStatusEffect();
        Killing = new KillingStatusEffect();
        AllyDying = new AllyDyingStatusEffect();
        Chain = new ChainStatusEffect();
    }

    /// <summary>
    /// Gets the status effects of each timings.
    /// </summary>
    /// <value>The unit.</value>
    public BattleUnit Unit { get; private set; }
    public List<StatusEffectContent> StatusEffectList { get; private set; }
    public CommonStatusEffect Common { get; private set; }
    public DamagingStatusEffect Damaging { get; private set; }
    public GuardStatusEffect Guard { get; private set; }
    public DyingStatusEffect Dying { get; private set; }
    public WaitTurnStatusEffect WaitTurn { get; private set; }
    public AttackTurnStatusEffect AttackTurn { get; private set; }
    public MoveWaveStatusEffect MoveWave { get; private set; }
    public KillingStatusEffect Killing { get; private set; }
    public AllyDyingStatusEffect AllyDying { get; private set; }
    public ChainStatusEffect Chain { get; private set; }

    /// <summary>
    /// A leader skill always becomes a Common content, whatever its timing.
    /// </summary>
    public void AddLeaderSkill(UnitLeaderSkill leaderSkill)
    {
        var content = new CommonStatusEffectContent(Unit, leaderSkill);
        StatusEffectList.Add(content);
    }

    /// <summary>
    /// Locked abilities are ignored. An ability whose timing matches no case gets null from
    /// CreateFromAbilityEffect and is not added.
    /// </summary>
    public void AddAbility(UnitAbility ability)
    {
        if (ability.IsLocked)
        {
            return;
        }
        var statusEffect = CreateFromAbilityEffect(ability);
        if (statusEffect != null)
        {
            StatusEffectList.Add(statusEffect);
        }
    }

    /// <summary>
    /// The content comes from a static factory that is given only the guild, not this unit.
    /// </summary>
    public void AddGuildFacilityEffect(Guild guild)
    {
        var content = CommonStatusEffectContent.GetGuildFacilityEffect(guild);
        StatusEffectList.Add(content);
    }

    public void AddGuildBattleAbilityEffect(BattleGuildAbility guildAbility)
    {
        var content = new CommonStatusEffectContent(Unit, guildAbility);
        StatusEffectList.Add(content);
    }

    /// <summary>
    /// A null regalia does nothing. Each main effect goes through the same timing switch that
    /// abilities use.
    /// </summary>
    public void AddRegalia(Regalia regalia)
    {
        if (regalia == null)
        {
            return;
        }
        foreach (var effect in regalia.MainEffects)
        {
            var statusEffect = CreateFromAbilityEffect(effect);
            StatusEffectList.Add(statusEffect);
        }
    }

    /// <summary>
    /// Call this after all Add methods. With isReload true, each summary rebuilds its typed list
    /// even if it was cached before, so calling this again picks up newly added sources.
    /// RefreshCache(true) then aggregates whether or not any activation changed.
    /// </summary>
    public void PrepareCache()
    {
        // 個別に保存しているコンテンツ情報のキャッシュ
        Common.CacheStatusEffects(StatusEffectList, true);
        Damaging.CacheStatusEffects(StatusEffectList, true);
        Guard.CacheStatusEffects(StatusEffectList, true);
        Dying.CacheStatusEffects(StatusEffectList, true);
        WaitTurn.CacheStatusEffects(StatusEffectList, true);
        AttackTurn.CacheStatusEffects(StatusEffectList, true);
        MoveWave.CacheStatusEffects(StatusEffectList, true);
        Killing.CacheStatusEffects(StatusEffectList, true);
        AllyDying.CacheStatusEffects(StatusEffectList, true);
        Chain.CacheStatusEffects(StatusEffectList, true);

        // 各バフ効果集計
        RefreshCache(true);
    }

    /// <summary>
    /// バフの状態を更新.
    /// </summary>
    public void RefreshCache(bool isReload = false)
    {
        // With isReload false, a summary re-aggregates only when at least one of its contents
        // changed its active state, for example after HP crosses a trigger threshold.
        Common.RefreshCache(isReload);
        Damaging.RefreshCache(isReload);
        Guard.RefreshCache(isReload);
        Dying.RefreshCache(isReload);
        WaitTurn.RefreshCache(isReload);
        AttackTurn.RefreshCache(isReload);
        MoveWave.RefreshCache(isReload);
        Killing.RefreshCache(isReload);
        AllyDying.RefreshCache(isReload);
        Chain.RefreshCache(isReload);
    }

    /// <summary>
    /// Only the timing decides the content type. Any timing not listed returns null.
    /// </summary>
    protected StatusEffectContent CreateFromAbilityEffect(IUnitAbilityEffect abilityEffect)
    {
        switch (abilityEffect.TimingId)
        {
            case AbilityTiming.Common:
                return new CommonStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Alive:
                return new FieldStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Damaging:
                return new DamagingStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Guard:
                return new GuardStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Dying:
                return new DyingStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.WaitTurn:
                return new WaitTurnStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.AttackTurn:
                return new AttackTurnStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.MoveWave:
                return new MoveWaveStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Killing:
                return new KillingStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.AllyDying:
                return new AllyDyingStatusEffectContent(Unit, abilityEffect);
            case AbilityTiming.Chain:
                return new ChainStatusEffectContent(Unit, abilityEffect);
            default: return null;
        }
    }
}
