/*
 * Describes one hit on one target unit: a signed HP change, a packed set of display and behaviour
 * flags, an appearance and an effect, sent across the network through Serialize and Deserialize.
 * Static factories preset the flags for each kind of hit, such as skill, heal, miss or effect
 * only. Execute resolves the target actor lazily through the battle's unit manager and hands
 * itself to that actor. It clears any guard result unless the guard flag is set.
 */
using Photon;
using UnityEngine;

public class Damage : Photon.ICustomType {
    /// <summary>
    /// Defaults to BattleUnit.NULL_UNIT_ID, which makes TargetUnit return null and Execute do
    /// nothing.
    /// </summary>
    private int targetUnitId;
    public int TargetUnitId {
        get { return targetUnitId; }
        set { targetUnitId = value; }
    }

    /// <summary>
    /// Bit set behind the six boolean flag properties; each property reads or writes one bit and
    /// leaves the others unchanged.
    /// </summary>
    private DamageFlag damageFlag;

    /// <summary>
    /// Every public constructor path ends here, so Amount, AppearanceType and EffectType are reset
    /// before the target id is stored.
    /// </summary>
    protected Damage(int targetUnitId) {
        Initialize();
        this.targetUnitId = targetUnitId;
    }

    protected Damage(BattleUnit targetUnit)
        : this(targetUnit.TryGetUniqueId()) {
        Initialize();
    }

    public Damage()
        : this(BattleUnit.NULL_UNIT_ID) {
        Initialize();
    }

    /// <summary>
    /// HPの減る量
    /// </summary>
    public int Amount { get; set; }

    /// <summary>
    /// Drops the sign for display: a heal stored as Amount -30 gives AbsAmount 30.
    /// </summary>
    public int AbsAmount { get { return Mathf.Abs(Amount); } }

    public int GuardAmount { get; set; }

    public bool IsCritical {
        get { return HasDamageFlag(DamageFlag.Critical); }
        set { SetDamageFlag(DamageFlag.Critical, value); }
    }

    public bool IsDamageMotion {
        get { return HasDamageFlag(DamageFlag.DamageMotion); }
        set { SetDamageFlag(DamageFlag.DamageMotion, value); }
    }

    public bool IsGuard {
        get { return HasDamageFlag(DamageFlag.Guard); }
        set { SetDamageFlag(DamageFlag.Guard, value); }
    }

    public bool IsUseKeyFrameEffect {
        get { return HasDamageFlag(DamageFlag.UseKeyFrameEffect); }
        set { SetDamageFlag(DamageFlag.UseKeyFrameEffect, value); }
    }

    public bool HasDamageNumber {
        get { return HasDamageFlag(DamageFlag.DamageNumber); }
        set { SetDamageFlag(DamageFlag.DamageNumber, value); }
    }

    public bool IsJustKill {
        get { return HasDamageFlag(DamageFlag.JustKill); }
        set { SetDamageFlag(DamageFlag.JustKill, value); }
    }

    private bool HasDamageFlag(DamageFlag damageFlag) {
        // True only when every bit in the mask is set, so it also works for combined masks.
        return (this.damageFlag & damageFlag) == damageFlag;
    }

    private void SetDamageFlag(DamageFlag damageFlag, bool value) {
        // Clears the bit, then ORs it back only when value is true; with flags Critical|Guard,
        // setting Critical to false leaves Guard.
        DamageFlag a = value ? damageFlag : 0;
        DamageFlag b = ~damageFlag;
        this.damageFlag = (this.damageFlag & b) | a;
    }


    /// <summary>
    /// HPの見た目
    /// </summary>
    public DamageAppearanceType AppearanceType { get; set; }

    /// <summary>
    /// ダメージ時に起こすエフェクト
    /// キー時間の時に消費される
    /// </summary>
    public EffectType EffectType { get; set; }

    // データリセット
    void Initialize() {
        Amount = 0;
        AppearanceType = DamageAppearanceType.Normal;
        EffectType = global::EffectType.None;
    }

    private UnitActor targetUnit;

    /// <summary>
    /// The actor is looked up once and cached. A null lookup result is not cached, so the lookup is
    /// retried on the next read.
    /// </summary>
    public UnitActor TargetUnit {
        get {
            if (TargetUnitId == BattleUnit.NULL_UNIT_ID) {
                return null;
            }

            return targetUnit ?? (targetUnit = BattleManager.Instance.UnitManager.GetUnitActor(TargetUnitId));
        }
    }

    public void Execute() {
        Execute(GuardResult.None);
    }

    /// <summary>
    /// TargetUnit.Actor.ExecuteDamageを直接読んでいたところはこちらに変更してください。フラグの関係であれ。
    /// </summary>
    /// <param name="result"></param>
    public void Execute(GuardResult result) {
        // A missing actor makes the call a no-op, so a damage with no resolvable target is
        // skipped.
        var unitActor = TargetUnit;
        if (unitActor != null) {
            if (!IsGuard) {
                result = GuardResult.None;  // ここのisguardはダメージフレームのフラグと競合している。Damageのフラグが強いのでこっちを見る様にしています
            }
            unitActor.ExecuteDamage(this, result);
        }
    }

    // ダメージがあるか
    public bool HasDamage {
        // Also true for heals, since they carry a negative Amount.
        get { return Amount != 0; }
    }

    // 抵抗にする。もういらない
    public void SetRegist() {
        AppearanceType = DamageAppearanceType.Regist;
    }

    // ミスにする
    public void SetMiss() {
        AppearanceType = DamageAppearanceType.Miss;
    }

    public bool IsMiss {
        get {
            return AppearanceType == DamageAppearanceType.Miss;
        }
    }

    public Damage AddTo(DamageFrame damageFrame) {
        return damageFrame.AddDamage(this);
    }

    /// <summary>
    /// Field order and widths must match Deserialize exactly. GuardAmount and the cached actor are
    /// not written, and EffectType and AppearanceType are narrowed to 16 bits.
    /// </summary>
    public void Serialize(CustomTypeBuffer buffer) {
        buffer.WriteInt(targetUnitId);
        buffer.WriteInt(Amount);
        buffer.WriteInt((int)damageFlag);
        buffer.WriteShort((short)EffectType);
        buffer.WriteShort((short)AppearanceType);
    }

    public void Deserialize(CustomTypeBuffer buffer) {
        targetUnitId = buffer.ReadInt();
        Amount = buffer.ReadInt();
        damageFlag = (DamageFlag)buffer.ReadInt();
        EffectType = (EffectType)buffer.ReadShort();
        AppearanceType = (DamageAppearanceType)buffer.ReadShort();
    }

    // ノーマル攻撃以外の通常ダメージ
    public static Damage NormalDamage(BattleUnit targetUnit) {
        // Differs from SkillDamage only in leaving IsUseKeyFrameEffect off; Amount starts at 0.
        var damage = new Damage(targetUnit);
        damage.Amount = 0;
        damage.IsDamageMotion = true;
        damage.IsUseKeyFrameEffect = false;
        damage.HasDamageNumber = true;
        damage.EffectType = global::EffectType.Attack;
        return damage;
    }

    // スキル攻撃での通常ダメージ
    public static Damage SkillDamage(BattleUnit targetUnit) {
        var damage = new Damage(targetUnit);
        damage.Amount = 0;
        damage.IsDamageMotion = true;
        damage.IsUseKeyFrameEffect = true;
        damage.HasDamageNumber = true;
        damage.EffectType = global::EffectType.Attack;
        return damage;
    }

    public static Damage EnduranceDamage(BattleUnit targetUnit) {
        var damage = new Damage(targetUnit);
        damage.Amount = 0;
        // Shows a number without a damage motion; EffectType stays None from Initialize.
        damage.IsDamageMotion = false;
        damage.HasDamageNumber = true;
        return damage;
    }

    // 単体回復
    public static Damage Heal(BattleUnit targetUnit, int amount = 0, EffectType effectType = global::EffectType.Cure) {
        var damage = new Damage(targetUnit);
        // Stored negated so that heals share the damage sign convention: Heal(u, 30) gives Amount
        // -30.
        damage.Amount = -amount;
        damage.AppearanceType = DamageAppearanceType.Cure;
        damage.EffectType = effectType;
        damage.IsDamageMotion = false;
        damage.HasDamageNumber = true;
        return damage;
    }

    // 状態異常によるもの
    public static Damage AilmentHit(BattleUnit targetUnit, Ailment ailment) {
        // Starts from EffectOnly, so AppearanceType is None and only the ailment effect for the
        // series is shown.
        var damage = Damage.EffectOnly(targetUnit);
        damage.EffectType = BattleEffectManager.GetAilmentEffect(ailment.Series);
        damage.IsDamageMotion = false;
        return damage;
    }

    // エフェクトだけ
    public static Damage EffectOnly(BattleUnit targetUnit, EffectType effectType = global::EffectType.None) {
        var damage = new Damage(targetUnit);
        damage.Amount = 0;
        damage.AppearanceType = DamageAppearanceType.None;
        damage.IsDamageMotion = false;
        damage.EffectType = effectType;
        return damage;
    }

    // Miss
    public static Damage Miss(BattleUnit targetUnit) {
        var damage = new Damage(targetUnit);
        damage.Amount = 0;
        damage.AppearanceType = DamageAppearanceType.Miss;
        damage.IsDamageMotion = false;
        return damage;
    }

    // 状態異常回復
    public static Damage CureAilment(BattleUnit targetUnit) {
        var damage = EffectOnly(targetUnit);
        damage.EffectType = global::EffectType.Cure;
        return damage;
    }

    // 又はDamageFrameで使う時
    public static Damage Dummy(BattleUnit targetUnit) {
        // Only the target id is set: Amount 0, all flags clear, Normal appearance and no effect.
        return new Damage(targetUnit);
    }
}
