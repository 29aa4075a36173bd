/*
 * Holds the ordered damage frames of one action and reads its snapshot and source unit through the
 * parent TurnActionCommand. Target lists are derived from the damages inside the frames.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Photon;

/// <summary>
/// ダメージ（M-and-Cに従い自分と相手以外もダメージが入る）エフェクトなどを発動させる情報
/// </summary>
public class DamageAction : ICustomType {
    public List<DamageFrame> DamageFrameList { get; private set; }
    public TurnActionCommand Parent { get; private set; }
    /// <summary>
    /// Both pass-throughs need Parent, which stays null after the parameterless constructor, since
    /// Deserialize does not restore it.
    /// </summary>
    public BattleSnapshot Snapshot { get { return Parent.Snapshot; } }
    public BattleUnit SourceUnit { get { return Parent.SourceUnit; } }

    public DamageAction() {
        Parent = null;
        DamageFrameList = new List<DamageFrame>();
    }

    public DamageAction(TurnActionCommand parent) {
        Parent = parent;
        DamageFrameList = new List<DamageFrame>();
    }

    /// <summary>
    /// キャッシュﾘｽﾄが出来ていればそれを返し高速化
    /// </summary>
    public List<UnitActor> cachedTargetUnitList;

    public List<UnitActor> GetTargetUnits() {
        // Filled on the first call and not rebuilt, so frames added later are missed unless the
        // cache is reset to null.
        if (cachedTargetUnitList == null) {
            cachedTargetUnitList = DamageFrameList.SelectMany(damageFrame => damageFrame.damageList, (damageFrame, damage) => damage.TargetUnit).Distinct().ToList();
        }
        return cachedTargetUnitList;
    }

    public IEnumerable<UnitActor> GetEnemyTargetUnits() {
        // Enemies are the targets whose unit Type differs from the source unit's Type.
        return GetTargetUnits().Where(actor => actor.Unit.Type != SourceUnit.Type);
    }

    public float ComputeMoveDuration() {
        return Parent.ComputeMoveDuration();
    }

    public virtual void Serialize(CustomTypeBuffer buffer) {
        buffer.WriteCustomTypeList(DamageFrameList);
    }

    public virtual void Deserialize(CustomTypeBuffer buffer) {
        DamageFrameList = buffer.ReadCustomTypeList(DamageFrameList);
    }
}
