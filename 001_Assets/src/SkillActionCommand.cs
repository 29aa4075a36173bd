/*
 * Builds a player's skill action. Create stores the main target and chain flag. ComputeSkill then
 * resets the caster's SP, advances the chain count and picks the motion. It builds one damage
 * frame per base parameter of the active skill and adds each target's hit count to the combo.
 * Afterwards, every distinct target that was hit gains SP from its hit count.
 */
using Photon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SkillActionCommand : PlayerTurnActionCommand {

    public SkillActionCommand() {
    }

    public override UnitRange ActionRange {
        get { return this.SourceUnit.ActiveSkill.AttackRange; }
    }

    public override int ActionReach {
        get { return this.SourceUnit.ActiveSkill.AttackReach; }
    }

    public override void OnExecute() {
        SourceActor.ExecuteSkillRPC(this);
    }

    /// <summary>
    /// スキル発動IDを作成し、中身をサーバと主人公に作る
    /// </summary>
    /// <param name="turn"></param>
    /// <param name="mainTargetUnit"></param>
    /// <param name="isChain"></param>
    /// <returns></returns>
    public static SkillActionCommand Create(Turn turn, UnitActor mainTargetUnit, bool isChain) {
        var actionCommand = new SkillActionCommand();
        actionCommand.Initialize(turn);

        actionCommand.TargetUnitId = mainTargetUnit.UniqueId;
        // Set before ComputeSkill, which reads IsChain when it builds the damage arguments.
        actionCommand.IsChain = isChain;

        //先にスキル組み合わせを作る
        actionCommand.ComputeSkill(mainTargetUnit, isChain);

        return actionCommand;

    }

    public void ComputeSkill(UnitActor mainTargetUnit, bool isChain) {
        var skill = SourceUnit.ActiveSkill;
        var unit = SourceUnit;

        unit.RegisterSnapshot(this.Snapshot);
        // The unit is registered with this command's snapshot before its SP is changed here.
        unit.CurrentSp = 0;

        // スキル効果
        var targets = SourceActor.UnitManager.GetSkillTargets(SourceUnit, mainTargetUnit.Unit, skill.TargetType, skill.BaseParamList[0]);

        // With no selected targets, the skill falls back to a one-element sequence holding the
        // main target.
        if (targets.Count() <= 0) {
            targets = Enumerable.Repeat<BattleUnit>(mainTargetUnit.Unit, 1);
        }

        var comboStore = this.Battle.ComboStore;
        comboStore.RegisterSnapshot(this.Snapshot);
        // チェイン算出
        comboStore.IncrementChain(unit, isChain);
        //MCリストの取得
        if (skill.MotionType == UnitMotionType.None) {
            // A skill with no motion of its own uses the generic Skill motion.
            MotionType = UnitMotionType.Skill;
        } else {
            MotionType = skill.MotionType;
        }

        // ひとつめはかならずbase param
        int paramCount = skill.BaseParamList.Count;

        foreach (var param in skill.BaseParamList) {
            var targetUnits = targets;
            UnitTargetType type;
            if (param.HasTarget()) {
                type = (UnitTargetType)param.TargetId; //スキルテーブルに直接書いた効果対象
                targetUnits = SourceActor.UnitManager.GetSkillTargets(SourceUnit, mainTargetUnit.Unit, type, param); //相手のかどうか
            }

            // Created with the default index, so every frame here has FrameIndex 0.
            var frame = new DamageFrame();

            foreach (var target in targetUnits) {
                // Fresh arguments are made per target, so hit counts from one target do not carry
                // into the next.
                DamageArgs args = new DamageArgs(Battle.ComboStore, IsChain);
                skill.ComputeSkillDamageFor(this, frame, SourceUnit, target, param, ref args);
                Battle.ComboStore.IncrementCombo(args.hitCount);
            }

            DamageFrameList.Add(frame);
        }

        //Spを稼ぐ処理スキル適応の後でダメージ受けた回数を得ています
        foreach (var actor in GetTargetUnits()) {
            var target = actor.Unit;
            var hitCount = target.computeData.damageHitCount;
            // Targets with no recorded hits gain no SP.
            if (hitCount <= 0) {
                continue;
            }

            var gainSpValue = BattleMonsterUnit.GetDamageSpChargeValue(hitCount);
            target.computeData.IncreaseSp(gainSpValue);
        }

    }

    public IEnumerable<UnitActor> GetTargetUnits() {
        // Rebuilt on every call; Distinct removes actors hit in more than one frame.
        return DamageFrameList.SelectMany(damageFrame => damageFrame.damageList, (damageFrame, damage) => damage.TargetUnit).Distinct();
    }
}
