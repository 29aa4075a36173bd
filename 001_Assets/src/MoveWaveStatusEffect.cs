/*
 * Runs the effects tied to moving between waves. Each content turns its ability parameters into a
 * list of processors. On request, the summary walks its active contents, adds one damage frame per
 * content to the wave-interval command, and runs every processor against each target selected for
 * that content. Initialize and Aggregate are empty, so only the base class's
 * ActiveStatusEffectList is used.
 */
using System.Collections.Generic;

/// <summary>
/// 移動時のバフ.アビリティのみ参加.
/// </summary>
public sealed class MoveWaveStatusEffectContent : StatusEffectContent
{
    public delegate void ComputeActionDelegate(IEnumerable<BattleUnit> targetUnits);

    public List<BattleParamProcesser> processerList;

    public MoveWaveStatusEffectContent()
        : base()
    {
    }

    public MoveWaveStatusEffectContent(BattleUnit unit, IUnitAbilityEffect ability)
    {
        Unit = unit;
        Name = ability.StatusEffectName;
        IconPath = ability.StatusEffectIconPath;
        TargetType = ability.TargetType;
        ParamMap = ability.ParamMap;
        // The list has to exist before Initialize(ParamMap) runs, because OnInitialize appends
        // processors to it.
        processerList = new List<BattleParamProcesser>();
        Initialize(ParamMap);
    }

    /// <summary>
    /// Processors run in the order they were added here, so HealPerMax runs before
    /// CureBadStatusCount when both keys are present.
    /// </summary>
    protected override void OnInitialize(BattleParamKeyMap param)
    {
        if (param.ContainsKey(BattleParamKey.HealPerMax))
        {
            processerList.Add(new BattleParamProcesser.HealPerMax(param));
        }

        if (param.ContainsKey(BattleParamKey.CureBadStatusCount))
        {
            processerList.Add(new BattleParamProcesser.CureBadStatusCount(param));
        }
    }

    public void Compute(IDamageStore damageStore, BattleUnit sourceUnit, BattleUnit targetUnit)
    {
        if (processerList.Count == 0)
        {
            return;
        }
        foreach (var processer in processerList)
        {
            processer.Execute(damageStore, sourceUnit, targetUnit);
        }
    }

}

public sealed class MoveWaveStatusEffect : StatusEffectSummary<MoveWaveStatusEffectContent>
{
    public MoveWaveStatusEffect()
    {
        Initialize();
    }

    public override void Initialize()
    {
    }

    public override void Aggregate(List<MoveWaveStatusEffectContent> statusEffects)
    {
    }

    /// <summary>
    /// ActiveStatusEffectList is filled only by the base class's RefreshCache, so that must run
    /// first. The command itself is passed to Compute as the IDamageStore. A frame is added for
    /// each content even when no targets are selected.
    /// </summary>
    public void ComputeStatusEffects(HeadQuarter.WaveIntervalCommand command, BattleUnit sourceUnit)
    {
        foreach (var content in ActiveStatusEffectList)
        {
            var damageFrame = new DamageFrame();
            command.DamageFrameList.Add(damageFrame);
            var targetUnits = UnitManager.Instance.SelectTargets(sourceUnit, content.TargetType);
            foreach (var targetUnit in targetUnits)
            {
                content.Compute(command, sourceUnit, targetUnit);
            }
        }
    }
}
