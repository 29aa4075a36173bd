/*
 * Builds wait-turn status effects from an ability's parameters and applies them through attack and
 * defense count processors. Each content turns its parameter map into a processor list. The
 * summary runs every active content once per command against targets chosen by the effect's target
 * type, adding one damage frame per effect.
 */
using System.Collections.Generic;

public class WaitTurnStatusEffectContent : StatusEffectContent
{
    public WaitTurnStatusEffectContent()
    {
    }

    public WaitTurnStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        Unit = unit;
        Name = ability.StatusEffectName;
        IconPath = ability.StatusEffectIconPath;
        TargetType = ability.TargetType;
        ParamMap = ability.ParamMap;
        // OnInitialize appends to this list, so it is created here before Initialize is called
        // with ParamMap.
        ProcesserList = new List<BattleParamProcesser>();
        Initialize(ParamMap);
    }

    public List<BattleParamProcesser> ProcesserList { get; private set; }

    protected override void OnInitialize(BattleParamKeyMap param)
    {
        // Attack is added before defense, so Compute runs them in that order.
        if (param.ContainsKey(BattleParamKey.BuffAttackRate)) {
            ProcesserList.Add(new BattleParamProcesser.BuffAttackCount(param));
        }

        if (param.ContainsKey(BattleParamKey.BuffDefenseRate)) {
            ProcesserList.Add(new BattleParamProcesser.BuffDefenseCount(param));
        }
    }

    public void Compute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        if (ProcesserList.Count == 0) {
            return;
        }

        foreach (var processer in ProcesserList) {
            processer.Execute(damageStore, sourceUnit, targetUnit);
        }
    }
}

public sealed class WaitTurnStatusEffect : StatusEffectSummary<WaitTurnStatusEffectContent>
{
    public WaitTurnStatusEffect()
    {
        Initialize();
    }

    public override void Initialize()
    {
    }

    public override void Aggregate(List<WaitTurnStatusEffectContent> statusEffects)
    {
    }

    public void ComputeWaitTurnStatusEffects(WaitActionCommand command)
    {
        foreach (var effect in ActiveStatusEffectList) {
            // Each effect gets its own frame, numbered by the current list count: two effects on a
            // command that already holds one frame add frames 1 and 2.
            var frame = new DamageFrame(command.DamageFrameList.Count);
            command.DamageFrameList.Add(frame);
            var targets = UnitManager.Instance.SelectTargets(command.SourceUnit, effect.TargetType);
            foreach (var target in targets) {
                // The command itself serves as the damage store.
                effect.Compute(command, command.SourceUnit, target);
            }
        }
    }
}
