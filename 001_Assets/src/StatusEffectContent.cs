/*
 * Holds one passive effect: its owner unit, name, icon, target type and parameter map, plus a list
 * of activation conditions. Subclass constructors set these properties and then call
 * Initialize(param). That first adds trigger conditions from the parameters and then lets
 * OnInitialize read the effect values. CheckAndUpdateCondition re-evaluates the conditions and
 * reports whether IsActive changed, which the summaries use to decide whether to re-aggregate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 状態異常の個別コンテンツを保存するクラス.
/// </summary>
public class StatusEffectContent
{
    /// <summary>
    /// Created lazily by AddCondition and left null when there are no conditions. Such a content
    /// becomes active on its first check.
    /// </summary>
    List<Func<bool>> conditions;

    /// <summary>
    /// Initializes a new instance of the <see cref="StatusEffectContent"/> class.
    /// </summary>
    public StatusEffectContent()
    {
    }

    public BattleUnit Unit { get; protected set; }

    /// <summary>
    /// 状態異常の名称.
    /// </summary>
    public string Name { get; protected set; }

    /// <summary>
    /// 状態異常のアイコンのパス.
    /// </summary>
    public SpritePath IconPath { get; protected set; }

    public UnitTargetType TargetType { get; protected set; }

    public BattleParamKeyMap ParamMap { get; protected set; }

    /// <summary>
    /// Starts false, so the first check of a content whose conditions hold returns true and
    /// triggers aggregation.
    /// </summary>
    public bool IsActive { get; protected set; }

    public bool HasCondition
    {
        get
        {
            return conditions != null && conditions.Count > 0;
        }
    }

    /// <summary>
    /// 発動条件を判定し、発動状態を更新.
    /// </summary>
    /// <returns>発動状態に更新があった場合、true を返す.</returns>
    public bool CheckAndUpdateCondition()
    {
        var previousIsActive = IsActive;
        var currentIsActive = CheckCurrentCondition();

        // 状態に更新がある場合、更新する
        if(previousIsActive != currentIsActive)
        {
            IsActive = currentIsActive;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Every condition must hold. The loop stops at the first false one, and a content with no
    /// conditions counts as met.
    /// </summary>
    protected bool CheckCurrentCondition()
    {
        if (!HasCondition)
        {
            return true;
        }

        for (var i = 0; i < conditions.Count; ++i)
        {
            var condition = conditions[i];
            if (!condition())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Each threshold is read once here and captured by its lambda. The Greater turn test is
    /// inclusive (&gt;=) and the Less test is exclusive (&lt;). With both set to 3 and 6, the
    /// content is active on turns 3 to 5.
    /// </summary>
    protected void InitializeConditionFunc(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.TriggerHpMax))
        {
            var triggerHpRate = param.TriggerHpMax;
            AddCondition(() =>
            {
                return IsTriggerHpMax(triggerHpRate);
            });
        }

        if (param.ContainsKey(BattleParamKey.TriggerHpMin))
        {
            var triggerHpRate = param.TriggerHpMin;
            AddCondition(() =>
            {
                return IsTriggerHpMin(triggerHpRate);
            });
        }

        if (param.ContainsKey(BattleParamKey.TriggerTurnCountGreater))
        {
            var turnCount = param.TriggerTurnCountGreater;
            AddCondition(() =>
            {
                return Unit.TurnCount >= turnCount;
            });
        }

        if (param.ContainsKey(BattleParamKey.TriggerTurnCountLess))
        {
            var turnCount = param.TriggerTurnCountLess;
            AddCondition(() =>
            {
                return Unit.TurnCount < turnCount;
            });
        }
    }

    /// <summary>
    /// The check uses delegate equality. A method-group delegate such as IsUnitAlive on the same
    /// instance is added only once, but separately built lambdas always count as distinct.
    /// </summary>
    protected void AddCondition(Func<bool> condition)
    {
        if (conditions == null)
        {
            conditions = new List<Func<bool>>();
        }

        if (!conditions.Contains(condition))
        {
            conditions.Add(condition);
        }
    }

    /// <summary>
    /// Active while HP is at or below the rounded-up limit. For example, a max HP of 999 and a rate
    /// of 0.5 give a limit of 500.
    /// </summary>
    bool IsTriggerHpMax(float triggerHpRate)
    {
        var hpLimit = Mathf.CeilToInt(Unit.CurrentMaxHp * triggerHpRate);
        return Unit.CurrentHp <= hpLimit;
    }

    /// <summary>
    /// Active while HP is at or above the rounded-up limit. For example, a max HP of 1000 and a
    /// rate of 0.3 require HP of 300 or more.
    /// </summary>
    bool IsTriggerHpMin(float triggerHpRate)
    {
        var hpLimit = Mathf.CeilToInt(Unit.CurrentMaxHp * triggerHpRate);
        return Unit.CurrentHp >= hpLimit;
    }

    /// <summary>
    /// Trigger conditions are added before OnInitialize, so any condition a subclass adds there
    /// comes after them in the list.
    /// </summary>
    protected void Initialize(BattleParamKeyMap param)
    {
        InitializeConditionFunc(param);
        OnInitialize(param);
    }

    protected virtual void OnInitialize(BattleParamKeyMap param)
    {
    }
}
