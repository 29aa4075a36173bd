using System.Collections.Generic;

/// <summary>
/// 攻撃した手番に効くアビリティのまとめ(待ち時間の短縮).
/// </summary>
public sealed class AttackTurnStatusEffect : StatusEffectSummary<AttackTurnStatusEffectContent>
{
  public AttackTurnStatusEffect()
  {
    this.Initialize();
  }

  public override void Initialize()
  {
  }

  public override void Aggregate(List<AttackTurnStatusEffectContent> statusEffects)
  {
  }

  /// <summary>
  /// 発動した短縮量の合計(待ち時間の単位).
  /// </summary>
  public int ComputeCutWaitTime()
  {
    int cut = 0;
    foreach (var content in this.ActiveStatusEffectList)
    {
      var cutWaitTime = content.cutWaitTime;
      if (cutWaitTime == null)
      {
        continue;
      }

      float rate = cutWaitTime.Rate > 0f ? cutWaitTime.Rate : 1f;
      if (BattleUtil.IsHit(rate))
      {
        cut += cutWaitTime.Value * BattleUtil.WAIT_TIME_SCALE;
      }
    }
    return cut;
  }
}
