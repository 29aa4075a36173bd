/*
 * Groups the damages dealt in one hit step. Each frame has a frame index, a guard result and two
 * packed flags that say whether the frame can be guarded and whether it deals damage. The frame is
 * network-serialized together with its damage list.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

/// <summary>
/// 1回分のダメージ情報（攻撃3回は3つ、攻撃1回と回復スキルは2つ）
/// </summary>
public class DamageFrame : ICustomType {
    [System.Flags]
    enum DamageFrameFlag {
        None = 0x00,
        Guard = 0x01,
        Damage = 0x02,
    }

    public int Id { get; private set; }
    public int FrameIndex { get; private set; }
    public GuardResult Result { get; private set; }

    DamageFrameFlag flags;
    public List<Damage> damageList;

    public DamageFrame()
        : this(0) {
    }

    public DamageFrame(int index) {
        // Taken from the default object hash, so it differs per instance in practice but is not
        // guaranteed unique.
        Id = GetHashCode();
        FrameIndex = index;
        flags = DamageFrameFlag.None;
        Result = GuardResult.None;
        damageList = new List<Damage>();
    }

    /// <summary>
    /// Copies the frame metadata but starts with an empty damage list.
    /// </summary>
    public DamageFrame(DamageFrame other) {
        Id = other.Id;
        FrameIndex = other.FrameIndex;
        flags = other.flags;
        Result = other.Result;
        damageList = new List<Damage>();
    }

    public Damage AddDamage(Damage damage) {
        damageList.Add(damage);
        return damage;
    }

    public bool CanGuard {
        get { return HasFlag(DamageFrameFlag.Guard); }
        set { SetFlag(DamageFrameFlag.Guard, value); }
    }

    public bool HasDamage {
        get { return HasFlag(DamageFrameFlag.Damage); }
        set { SetFlag(DamageFrameFlag.Damage, value); }
    }

    /// <summary>
    /// 対象のUnitからDamageを探して返すメソッド。
    /// 使った側で"Damage"を書き換えて使える
    /// </summary>
    public Damage FindDamage(BattleUnit unit) {
        // Linear search that returns the first damage aimed at the unit, or null when there is
        // none.
        for (int i = 0; i < damageList.Count; i++) {
            var dmg = damageList[i];
            if (dmg.TargetUnitId == unit.UniqueId) {
                return dmg;
            }
        }

        return null;
    }

    bool HasFlag(DamageFrameFlag bit) {
        return (flags & bit) == bit;
    }

    /// <summary>
    /// Setting ORs the bit in; clearing ANDs with its complement, so flags Guard|Damage with Guard
    /// cleared become Damage.
    /// </summary>
    void SetFlag(DamageFrameFlag bit, bool value) {
        if (value) {
            flags |= bit;
        } else {
            var mask = ~bit;
            flags &= mask;
        }
    }

    public void Serialize(CustomTypeBuffer buffer) {
        buffer.WriteInt(Id);
        buffer.WriteInt((int)flags);
        // FrameIndex and Result are written as shorts, so their values must fit in 16 bits.
        buffer.WriteShort((short)FrameIndex);
        buffer.WriteShort((short)Result);
        buffer.WriteCustomTypeList(damageList);
    }

    public void Deserialize(CustomTypeBuffer buffer) {
        Id = buffer.ReadInt();
        flags = (DamageFrameFlag)buffer.ReadInt();
        FrameIndex = buffer.ReadShort();
        Result = (GuardResult)buffer.ReadShort();
        damageList = buffer.ReadCustomTypeList(damageList);
    }
}
