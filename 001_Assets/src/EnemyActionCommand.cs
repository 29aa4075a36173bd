/*
 * Builds and serializes an enemy unit's turn. CreateCommand asks the unit's AI for an action. For
 * each repetition of that action it builds one DamageAction with a frame per base parameter, fills
 * each frame with placeholder damages for the selected targets, and registers the frame with the
 * guard manager. It then settles SP, adds ailment post-damages, reserves the next turn and applies
 * computed ailments, in that order.
 */
using Photon;
using System;
using System.Linq;

public class EnemyActionCommand : UnitTurnActionCommand {

    public EnemyActionCommand() {
        TurnId = 0;
        SourceUnitId = BattleUnit.NULL_UNIT_ID;
        ActionId = 0;
    }

    public int ActionId { get; set; }

    public bool IsSpecial { get; set; }

    public BattleMonsterUnit CastSourceUnit { get { return this.SourceUnit as BattleMonsterUnit; } }

    /// <summary>
    /// Actionの定義情報
    /// </summary>
    public EnemyAction EnemyAction { get { return CastSourceUnit.ActionList.Find(x => x.Id == ActionId); } }

    public override UnitRange ActionRange { get { return this.EnemyAction.ActionRange; } }

    public override int ActionReach { get { return this.EnemyAction.ActionReach; } }

    public override void OnExecute() {
        this.SourceActor.OnExecuteEnemyAction(this);
    }

    public override bool IsActiveTurn {
        get { return true; }
    }

    public static EnemyActionCommand CreateCommand(Turn turn) {
        var actionCommand = new EnemyActionCommand();
        actionCommand.Initialize(turn);

        var actor = turn.GetActor() as MonsterActor;
        var unit = actor.CastUnit;

        // ダメージを計算
        var actionData = unit.EnemyAI.SelectAction();
        var action = unit.ActionList.Find(x => x.Id == actionData.Id);
        actionCommand.ActionId = actionData.Id;
        actionCommand.IsSpecial = actionData.IsSpecial;

        // ActionCount is read through EnemyAction, which searches the action list by id on every
        // loop check.
        for (int loopIndex = 0; loopIndex < actionCommand.EnemyAction.ActionCount; loopIndex++) {
            // An existing DamageAction at this index is reused; otherwise one is appended, so
            // ActionList ends with at least ActionCount entries.
            if (loopIndex >= actionCommand.ActionList.Count) { // no cache
                actionCommand.ActionList.Add(new DamageAction(actionCommand));
            }

            var targets = actor.UnitManager.SelectEnemyActionTargets(actor.Unit, action.TargetType, action.BaseParamList[0]);
            // The first selected target becomes the main target only once; First() requires the
            // selection to be non-empty.
            if (actionCommand.TargetUnitId == BattleUnit.NULL_UNIT_ID) {
                actionCommand.TargetUnitId = targets.First().UniqueId;
            }

            // ひとつめはかならずbase param
            for (int index = 0; index < action.BaseParamList.Count; index++) {
                var param = action.BaseParamList[index];
                var targetUnits = targets;
                // A parameter with its own target type reselects targets; otherwise the action's
                // base selection is reused.
                if (param.HasTarget()) {
                    targetUnits = actor.UnitManager.SelectEnemyActionTargets(actor.Unit, (UnitTargetType)param.TargetId, param);
                }

                // The frame index equals the parameter index, for example 0 for the base parameter
                // and 1 for the next one.
                var frame = new DamageFrame(index);
                foreach (var target in targetUnits) {
                    EnemyActionCommand.ComputeFrameDamage(actionCommand, frame, target, param);
                }

                actionCommand.ActionList[loopIndex].DamageFrameList.Add(frame);
                GuardManager.Instance.PrepareGuardFrame(turn, actionCommand.ActionId, frame);
            }
        }

        // 前に反映してあるかもだけど、一応後でも行っておく
        unit.RegisterSnapshot(actionCommand.Snapshot);

        // A special action drains SP by the unit's current max SP; any other action gains 20.
        if (actionCommand.IsSpecial) {
            unit.computeData.DecreaseSp(unit.CurrentMaxSp);
        } else {
            unit.computeData.IncreaseSp(20);
        }

        // 状態異常によるHP減少
        actor.Ailment.CreatePostDamage(actionCommand);

        // 次ターンを予約
        TurnManager.Instance.MoveNextTurn(actionCommand);
        // 状態異常による行動アタッチ
        actionCommand.Battle.UnitStore.ApplyComputedAilments(actionCommand);

        return actionCommand;
    }

    public static DamageFrame ComputeFrameDamage(EnemyActionCommand command, DamageFrame damageFrame, BattleUnit targetUnit, BattleParamKeyMap param) {
        // Adds a zero-amount placeholder damage. Once one target allows guarding, CanGuard stays
        // true for the whole frame.
        damageFrame.AddDamage(Damage.Dummy(targetUnit));

        // ガード不能
        if (param.HasDamage() && !targetUnit.Ailment.HasGuardDisable) {
            damageFrame.CanGuard = true;
        }

        return damageFrame;
    }

    public override void Serialize(CustomTypeBuffer buffer) {
        base.Serialize(buffer);

        // Written after the base fields; Deserialize reads them in the same order.
        buffer.WriteInt(TurnId);
        buffer.WriteInt(SourceUnitId);
        buffer.WriteInt(ActionId);
        buffer.WriteBoolean(IsSpecial);
    }

    public override void Deserialize(CustomTypeBuffer buffer) {
        base.Deserialize(buffer);

        TurnId = buffer.ReadInt();
        SourceUnitId = buffer.ReadInt();
        ActionId = buffer.ReadInt();
        IsSpecial = buffer.ReadBoolean();
    }
}
