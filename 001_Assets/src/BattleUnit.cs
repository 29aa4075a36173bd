/*
 * Models one combatant's battle state on top of Unit: HP, SP, hate, wait time and ailments live in
 * a SyncParameter snapshot that is cloned, swapped and serialized for network sync, while derived
 * stats combine base values with passive and buff effects. Server-side methods change the snapshot
 * through SyncParameter.DamageHp and HealHp, which apply guts and death rules. Client-side methods
 * move only the displayed gaugeHp until RefreshClientHp copies the snapshot HP back. ComputeData
 * holds per-calculation scratch values such as pre-damage HP, per-frame damage and pending
 * ailments. Ownership, lock counting and turn timing sit alongside, and Initialize must run before
 * any effect-based stat is read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniLinq;
using UniRx;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleUnit : Unit
{
    /// <summary>
    /// Default Id of a fresh SyncParameter, so a snapshot that was never assigned an id carries
    /// this value.
    /// </summary>
    public static readonly int NULL_UNIT_ID = 0;
    /// <summary>
    /// Starting hate written in Initialize; GenerateUniqueId also uses it as the multiplier for the
    /// wave part of the id.
    /// </summary>
    const int BASE_HATE = 100;

    public static readonly float WAIT_ACTION_DEFENSE_RATE = 0.25f;
    /// <summary>
    /// Reload duration set by SetWaitAction; WaitActionReloadProgress measures the remaining time
    /// against it.
    /// </summary>
    public static readonly int WAIT_ACTION_RELOAD_TIME = 50000;

    /// <summary>
    /// Shared placeholder unit; when its constructor sees IsDummy it only sets Status to Disable
    /// and skips Initialize, so its helpers and skill list stay unset.
    /// </summary>
    public static readonly BattleUnit Dummy = new BattleUnit(DummyUnit.ID, UnitType.Dummy, new Unit.Parameter());

    /// <summary>
    /// When true, CurrentHate reports 0 whatever the snapshot and effects hold.
    /// </summary>
    public bool IsBaseHateZero { get; set; }

    //----------------------------------------------------
    // Core Parameter
    //----------------------------------------------------

    protected SyncParameter snapshot = new SyncParameter();
    /// <summary>
    /// Holds the snapshot that was current before the last PrepareSnapshot or ApplySnapshot swap.
    /// </summary>
    protected SyncParameter previousSnapshot = new SyncParameter();

    [SerializeField] private BattlePlayer defaultOwner;
    /// <summary>
    /// Set through ChangeOwner and preferred over defaultOwner whenever it is non-null.
    /// </summary>
    private BattlePlayer inheritOwner;

    protected List<BattleParamKeyMap> attackParamList;

	/// <summary>
	/// Created on the first OnUpdateAilmentsAsObservable call; it stays null until then and ailment
	/// events are dropped.
	/// </summary>
	private Subject<BattleUnit> onUpdateAilments;

    //----------------------------------------------------

    /// <summary>
    /// ヘイトランク.
    /// </summary>
    public int BaseHate
    {
        // Reads and writes go to the current snapshot, so a snapshot swap changes this value with
        // it.
        get { return (int)snapshot.Hate; }
        protected set { snapshot.Hate = value; }
    }

    public int CurrentHate
    {
        get { 
            if (IsBaseHateZero)
            {
                return 0;
            }
            // Sums base hate and both effect bonuses, then floors the result at zero, e.g. 100 +
            // (-30) + (-80) = -10 gives 0.
            int hate = BaseHate + CommonStatusEffect.HateValue + BuffOrDebuff.HateValue;
            return Mathf.Max(hate, 0);
        }
    }

    public int WaitTime
    {
        get { return (int)snapshot.WaitTime; }
        set { snapshot.WaitTime = value; }
    }

    public int TurnCount
    {
        get { return (int)snapshot.TurnCount; }
        protected set { snapshot.TurnCount = value; }
    }

    public void InitializeWaitTime()
    {
        TurnCount = 0;
        WaitTime = BattleUtil.ComputeNormalActionWaitTime(this);
    }

    public void InitializeWaitTimeInSecondWave()
    {
        TurnCount = 0;
        // Integer division halves the normal wait, e.g. 1001 becomes 500, so units open the second
        // wave sooner.
        WaitTime = BattleUtil.ComputeNormalActionWaitTime(this) / 2;
    }

    public void ProgressTurn(TurnActionCommand command, bool isWaitAction)
    {
        // The turn is counted before the wait is added, whichever branch runs.
        TurnCount += 1;
        int progress = 0;

        // 待機は最高速度固定.
        if (isWaitAction)
        {
            // A wait action always uses the quick wait time and ignores any cut from effects.
            progress = BattleUtil.ComputeQuickActionWaitTime(this);
        }
        else
        {
            // 通常行動による速度低下を計算.
            int baseProgress = BattleUtil.ComputeNormalActionWaitTime(this);
            int cut = 0;
            if (command.IsActiveTurn)
            {
                // The cut applies only on an active turn; when positive, a Quick effect-only
                // damage is queued in the command's PostDamageList so it can be shown after the
                // action.
                cut = AttackTurnStatusEffect.ComputeCutWaitTime();
                if(cut > 0)
                {
                    var damage = Damage.EffectOnly(this, EffectType.Quick);
                    command.PostDamageList.Add(damage);
                }
            }
            // Floored at zero so a large cut never lowers WaitTime, e.g. normal 1000 with cut 300
            // adds 700, and a cut of 1200 adds 0.
            progress = Mathf.Max(baseProgress - cut, 0);
        }

        WaitTime += progress;

        // Ailment timers advance once per turn, after the wait has been updated.
        Ailment.ProgressTurn();
    }

    /// <summary>
    /// 時間を減らします.
    /// </summary>
    public int DecreaseWaitTime(int time)
    {
        // Same subtraction as ReduceWaitTime, but this one returns the new value.
        WaitTime -= time;
        return WaitTime;
    }

    /// <summary>
	/// 時間を指定時間にします.
	/// </summary>
	public void SetWaitTime(int waitTime)
    {
        WaitTime = waitTime;
    }
	

	/// <summary>
	/// 待機時間を減らします.
	/// </summary>
	public void ReduceWaitTime(int time)
	{
		WaitTime -= time;
	}

    //----------------------------------------------------

    public Battle Battle { get { return global::Battle.Instance; } }
    public int UniqueId
    {
        get { return snapshot.Id; }
        private set { snapshot.Id = value; }
    }
    public int PartyIndex { get; private set; }
    /// <summary>
    /// The owner set by ChangeOwner wins; otherwise the one set by SetOwner is used, and null means
    /// the unit has no owning player.
    /// </summary>
    public BattlePlayer OwnerPlayer { get { return inheritOwner ?? defaultOwner; } }
    public int OwnerPlayerIndex {  get { return OwnerPlayer != null ? OwnerPlayer.playerIndex : -1; } }
    public bool IsOwner
    {
        get
        {
            if (OwnerPlayer != null && OwnerPlayer.isMe)
            {
                return true;
            }
            return false;
        }
    }

    public bool IsControllable
    {
        get
        {
            if (OwnerPlayer != null)
            {
                // A unit owned by a remote player is never controllable here.
                return OwnerPlayer.isMe ? true : false;
            }
            else
            {
                // プレイヤーではない場合はマスタークライアントにモンスターが属する
                // 【ローカルグループ】先頭がMasterClient
                if (PhotonNetwork.isMasterClient) return true;
                // 【リモートグループ】...
                return false;
            }
        }
    }

    /// <summary>
    /// Both sides are decided only by whether an owner exists: any owned unit is player side and
    /// any unowned unit is enemy side.
    /// </summary>
    public bool IsPlayerSide { get { return !(OwnerPlayer == default(BattlePlayer)); } }
    public bool IsEnemySide { get { return OwnerPlayer == default(BattlePlayer); } }
    public UnitPartyType PartyType { get { return OwnerPlayer != null ? UnitPartyType.Friend : UnitPartyType.Enemy; } }

    //----------------------------------------------------

    public List<BattleParamKeyMap> AttackParamList { get { return attackParamList; } }
    public bool WillEnemyAttackGuideShow { get; set; }
    public string PartyIndexToAlphabet
    {
        // Maps index 0 to "A", 1 to "B", 2 to "C" and so on by character code.
        get { return ((char)('A' + PartyIndex)).ToString(); }
    }

    public bool IsStageBoss
    {
        get
        {
            if (this is BattleMonsterUnit)
            {
                var monsterUnit = this as BattleMonsterUnit;
                return monsterUnit.IsStageBoss;
            }
            return false;
        }
    }

    public bool IsBigMonster
    {
        get
        {
            // Requires both enemy side and ExtraLarge size; an ExtraLarge unit with an owner does
            // not count.
            if(IsEnemySide && Master.SizeTypeId == UnitMasterData.SizeType.ExtraLarge)
            {
                return true;
            }
            return false;
        }
    }

    public SyncParameter Snapshot { get { return snapshot; } }

    public SyncParameter PreviousSnapshot { get { return previousSnapshot; } }

	public IObservable<BattleUnit> OnUpdateAilmentsAsObservable()
	{
		if(onUpdateAilments == null)
		{
			onUpdateAilments = new Subject<BattleUnit>();
		}
		return onUpdateAilments.AsObservable();
	}

    public SyncParameter PrepareSnapshot()
    {
        // 現在のスナップショットを退避.
        previousSnapshot = snapshot;

        // 新しいスナップショットを作成.
        snapshot = snapshot.Clone();
        return snapshot;
    }

    public BattleUnit RegisterSnapshot(BattleSnapshot snapshot)
    {
        // Passes this unit to the given battle snapshot with true and returns the unit so calls
        // can be chained.
        snapshot.GetUnitSnapshot(this, true);
        return this;
    }

    public void ApplySnapshot(SyncParameter snapshot, bool isNotify = false)
    {
        // バックアップと置き換え.
        if(this.snapshot != snapshot)
        {
            // The swap runs only when a different object is passed, so reapplying the current
            // snapshot keeps previousSnapshot as it was.
            previousSnapshot = this.snapshot;
            this.snapshot = snapshot;
        }

        // 生き返りの処理.
        if (IsDead && CurrentHp > 0)
        {
            // A unit marked dead whose new snapshot shows HP above zero is forced back to Idle.
            ChangeStateForce(State.Idle);
        }

        //　接続直後判定時は通知をする必要がない.
        if (isNotify)
        {
            // Notification is opt-in, so callers applying state right after connecting can skip SP
            // and ailment events.
            RaiseSpEvent();
			RaiseUpdateAilmentsEvent();
        }
    }

    public void RaiseSpEvent()
    {
        RaiseSpEvent(CurrentSp);
    }

	public void RaiseUpdateAilmentsEvent()
	{
		if(onUpdateAilments != null)
		{
			onUpdateAilments.OnNext(this);
		}
	}
    //----------------------------------------------------
    // 計算用.

    public ComputeData computeData
    {
        get
        {
            if (_computeData == null)
            {
                // Created lazily on first access; the constructor captures this unit's current HP
                // as beforeHp.
                _computeData = new ComputeData(this);
            }
            return _computeData;
        }
    }

    //----------------------------------------------------

    public int BaseMaxHp { get { return MaxHp; } }

    public int CurrentMaxHp
    {
        get
        {
            float baseValue = BaseMaxHp;
            float commRate = baseValue * CommonStatusEffect.HpRate;
            float commValue = CommonStatusEffect.HpValue;
            // Only the common effect adds a flat value; both rates multiply the base, e.g. 1000
            // base, +0.1 common rate, +50 flat, -0.2 buff rate gives 1000 + 100 + 50 - 200 = 950.
            float buffRate = baseValue * BuffOrDebuff.HpRate;

            // Rounded up, then floored at 1, so CurrentHpRate never divides by zero.
            int hp = Mathf.CeilToInt(baseValue + commRate + commValue + buffRate);

            return Mathf.Max(hp, 1);
        }
    }

    public int CurrentHp
    {
        get { return (int)snapshot.Hp; }
        // Clamped to 0 through CurrentMaxHp, so HP above the current maximum is cut down on write.
        set { snapshot.Hp = Mathf.Clamp(value, 0, CurrentMaxHp); }
    }

    public int GaugeHp
    {
        get { return gaugeHp; }
        set
        {
            // The displayed gauge is clamped like CurrentHp and raises the HP event on every
            // write, independent of the snapshot value.
            gaugeHp = Mathf.Clamp(value, 0, CurrentMaxHp);
            RaiseHpEvent(gaugeHp);
        }
    }

    public float CurrentHpRate { get { return (float)CurrentHp / CurrentMaxHp; } }

    public int CurrentSp
    {
        get { return (int)snapshot.Sp; }
        set { snapshot.Sp = Mathf.Clamp(value, 0, CurrentMaxSp); }
    }

    public virtual int CurrentMaxSp
    {
        get { return MaxSp; }
    }

    public float CurrentSpRate
    {
        get { return (float)CurrentSp / CurrentMaxSp; }
    }

    public float BaseAttack { get { return Attack; } }

    public float CurrentAttack
    {
        get
        {
            return BattleUtil.ComputeBaseAttack(this, 0);
        }
    }

    public float CurrentAttackRate
    {
        get
        {
            return BattleUtil.ComputeBaseAttackAdditionalRate(this, 0);
        }
    }

    public float BaseDefenseRate
    {
        get
        {
            // DfRate is treated as a multiplier, so 1.2 becomes a 0.2 bonus and 1.0 becomes 0.
            return DfRate - 1.0f;
        }
    }

    public float CurrentDefenseRate
    {
        get
        {
            // 絶対に責めてくるので待機補正はなし.
            return BaseDefenseRate + CommonStatusEffect.DefenseRate + BuffOrDebuff.DefenseRate;
        }
    }

    public int CurrentSpeed
    {
        get
        {
            float baseSpeed = Speed;
            float commValue = CommonStatusEffect.SpeedValue;
            float buffValue = BuffOrDebuff.SpeedValue;
            float speedRate = CommonStatusEffect.SpeedRate + BuffOrDebuff.SpeedRate;
            // Flat bonuses add directly and the combined rate multiplies only the base, e.g. 100
            // base, +10 flat, 0.2 rate gives 130; truncated, then floored at 1.
            int speed = (int)(baseSpeed + commValue + buffValue + (baseSpeed * speedRate));
            return Mathf.Max(speed, 1); ;
        }
    }

    public virtual float BaseCriticalRate { get; protected set; }

    public float CurrentCriticalRate
    {
        // Floored at zero so debuffs cannot make the rate negative.
        get { return Mathf.Max(BaseCriticalRate + CommonStatusEffect.CriticalRate, 0.0f); }
    }

    public float CurrentCriticalDamageRate
    {
        // A fixed 0.3 base plus the common effect bonus, with no floor.
        get { return 0.3f + CommonStatusEffect.CriticalDmgRate; }
    }

    public bool IsWait { get; set; }

    public int WaitActionReloadTime { get; set; }

    public float WaitActionReloadProgress
    {
        // Maps remaining reload time to progress, e.g. 50000 gives 0, 25000 gives 0.5, and 0 or
        // less gives 1.
        get { return Mathf.Clamp(1.0f - ((float)WaitActionReloadTime / (float)WAIT_ACTION_RELOAD_TIME), 0.0f, 1.0f); }
    }

    /// <summary>  
    /// 待機状態になれるかどうかを返す.
    /// </summary>
    public bool IsWaitActionReady
    {
        get
        {
            // Always returns true.
            return true;
        }
    }

    /// <summary>  
    /// 待機状態の補正値を入手.
    /// </summary>
    public float WaitDefenseRate
    {
        // Gives 0.25 only while IsWait is set by SetWaitAction; SetReady and SetSkipAction clear
        // it.
        get { return IsWait ? WAIT_ACTION_DEFENSE_RATE : 0.0f; }
    }

    /// <summary>
    /// 12月時点では、どちらかが必要
    /// このパラメータの本来の意味は、サーバから時たま送られてくる被ダメの調整パラメータ
    /// もしくは、ローカルのコマンド実行レスポンスに依存しないエンドユーザに見える被ダメ確定までの時短(演出的な意味合いが強い？)
    /// </summary>
    public float DamageCoefficient
    {
        get { return Battle.Regulation.GetDamageCoefficient(this); }
    }

    /// <summary>
    /// サーバーコードから呼び出して、サーバーに保存されているユニットの体力を変更します.
    /// </summary>
    public DamageResult DamageHpInServer(BattleUnit sourceUnit, Damage damage, bool isGuts = false)
    {
        // Applies the damage to the snapshot with guts and death rules and flags the Damage as the
        // killing blow when the unit dies from it.
        var result = snapshot.DamageHp(damage.Amount, isGuts);
        if (result.IsDead)
        {
            damage.IsJustKill = true;
        }
        // Records the dealt amount for the source unit whether or not the unit died.
        Battle.MeasurementStore.Damage(sourceUnit, damage.Amount);
        return result;
    }

    /// <summary>
    /// サーバーコードから呼び出して、サーバーに保存されているユニットの抹殺を行います.
    /// </summary>
    public DamageResult InstantDeathInServer()
    {
        // Deals damage equal to the current maximum HP through the normal damage path, so guts can
        // still leave the unit at 1 HP; nothing is recorded in the measurement store.
        return snapshot.DamageHp(CurrentMaxHp);
    }

    /// <summary>
    /// サーバーコードから呼び出して、サーバーに保存されているユニットの体力を変更します.
    /// </summary>
    public DamageResult HealHpInServer(BattleUnit sourceUnit, Damage heal)
    {
        // AbsAmount is used so the heal always raises HP regardless of the sign stored in the
        // Damage.
        var result = snapshot.HealHp(heal.AbsAmount);
        Battle.MeasurementStore.Heal(sourceUnit, heal.AbsAmount);
        return result;
    }

    /// <summary>
    /// クライアントコードから呼び出して、クライアントに表示されるユニットの体力を変更します.
    /// </summary>
    public void DamageHpInClient(Damage damage)
    {
        // Damages with no damage leave the gauge and its HP event untouched.
        if (!damage.HasDamage)
        {
            return;
        }
        // Only the displayed gauge changes; the snapshot HP is left to the server path.
        GaugeHp -= damage.Amount;
    }

    /// <summary>
    /// クライアントコードから呼び出して、クライアントに表示されるユニットの体力を変更します.
    /// </summary>
    public void HealHpInClient(Damage damage)
    {
        if (!damage.HasDamage)
        {
            return;
        }
        // Subtracts Amount like DamageHpInClient, so the gauge rises only when Amount is negative.
        GaugeHp -= damage.Amount;
    }

    public void RefreshClientHp()
    {
        // Copies the snapshot HP onto the gauge and raises the HP event.
        GaugeHp = CurrentHp;
    }

    //----------------------------------------------------
    // Ailment関連.

    public AilmentHelper Ailment { get; private set; }
    public BuffOrDebuffHelper BuffOrDebuff { get; private set; }
    public PassiveStatusEffect PassiveStatusEffect { get; private set; }

    /// <summary>
    /// The passive status effect properties below expose sub-effects of PassiveStatusEffect, which
    /// exists only after Initialize.
    /// </summary>
    public CommonStatusEffect CommonStatusEffect { get { return PassiveStatusEffect.Common; } }
    public DamagingStatusEffect DamagingStatusEffect { get { return PassiveStatusEffect.Damaging; } }
    public GuardStatusEffect GuardStatusEffect { get { return PassiveStatusEffect.Guard; } }
    public DyingStatusEffect DyingStatusEffect { get { return PassiveStatusEffect.Dying; } }
    public WaitTurnStatusEffect WaitTurnStatusEffect { get { return PassiveStatusEffect.WaitTurn; } }
    public AttackTurnStatusEffect AttackTurnStatusEffect { get { return PassiveStatusEffect.AttackTurn; } }
    public MoveWaveStatusEffect MoveWaveStatusEffect { get { return PassiveStatusEffect.MoveWave; } }
    public KillingStatusEffect KillingStatusEffect { get { return PassiveStatusEffect.Killing; } }
    public AllyDyingStatusEffect AllyDyingStatusEffect { get { return PassiveStatusEffect.AllyDying; } }
	public ChainStatusEffect ChainStatusEffect { get { return PassiveStatusEffect.Chain; } }


	public float ComputeBaseAttack()
    {
        float baseValue = Attack;
        // Only the buff rate applies here, scaled from the raw Attack, e.g. 200 with rate -0.5
        // gives 100; the sum is floored at zero.
        float buffValue = baseValue * BuffOrDebuff.AttackRate;
        return Mathf.Max(baseValue + buffValue, 0.0f);
    }

    //----------------------------------------------------
    // スキル関連.

    List<CharacterSkill> activeSkillList = new List<CharacterSkill>();
    public List<CharacterSkill> ActiveSkillList { get { return activeSkillList; } }
    /// <summary>
    /// Only the first skill in the list is considered the active skill; an empty list gives null.
    /// </summary>
    public CharacterSkill ActiveSkill { get { return activeSkillList.FirstOrDefault(); } }

    public bool IsActiveSkillReady
    {
        get
        {
            if (ActiveSkill == null)
            {
                return false;
            }
            // All three checks must pass: a skill exists, it reports ready, and no ailment blocks
            // skills.
            if (!ActiveSkill.IsReady())
            {
                return false;
            }

            if (!Ailment.CanExecuteSkill)
            {
                return false;
            }

            return true;
        }
    }

    public bool CanExecuteSkill
    {
        get
        {
            // Combines the unit's own ready state from the base class with the skill checks.
            if (!IsReady)
            {
                return false;
            }
            if (!IsActiveSkillReady)
            {
                return false;
            }

            return true;
        }
    }

    //----------------------------------------------------
    // Ailment.

    public List<Ailment> AilmentList
    {
        get { return snapshot.AilmentList; }
    }

    public bool HasNegativeAilment
    {
        // True when at least one ailment in the current snapshot has IsAilmentEffect set.
        get { return AilmentList.Where(ailment => ailment.IsAilmentEffect).Any(); }
    }

    public bool HasAilment
    {
        get { return AilmentList.Count > 0; }
    }

    public Dictionary<AilmentSeries, float> ResistAilmentRateMap { get; private set; }

    public float GetResistAilmentBaseRate(AilmentSeries ailmentSeries)
    {
        // Series with no entry have a resistance of zero.
        if (ResistAilmentRateMap.ContainsKey(ailmentSeries))
        {
            return ResistAilmentRateMap[ailmentSeries];
        }
        return 0.0f;
    }

    public int GetAilmentHitCount(AilmentSeries ailmentSeries, int waitTime)
    {
        // Looks up the first resistance entry for the series; no entry or an expired one gives 0.
        var resist = RegistAilmentList.Find(a => (a.Series == ailmentSeries));
        if (resist == null)
        {
            return 0;
        }
        // 一定時間経過で耐性は減る.
        if (resist.IsOver(waitTime))
        {
            return 0;
        }
        // 文字列になって数値が壊れるのを防ぐ.
        return Mathf.Clamp((int)resist.HitCount, 0, 6);
    }

    //----------------------------------------------------
    // RegistAilment.

    public List<RegistAilment> RegistAilmentList
    {
        // Reads from the current snapshot, so the list changes identity when the snapshot is
        // cloned or replaced.
        get { return snapshot.RegistList; }
    }

    //----------------------------------------------------

    /// <summary>
    /// 瀕死判定.
    /// </summary>
    public override bool IsPinch
    {
        get
        {
            // 状態異常を持っている = ピンチ.
            if (HasNegativeAilment)
            {
                return true;
            }

            // HPが一定値以下の場合はピンチ.
            if (CurrentHp <= (int)(CurrentMaxHp * PINCH_THRESHOLD))
            {
                return true;
            }

            return false;
        }
    }

    public bool IsDying
    {
        get
        {
            // Dying means HP at zero or below while the state is not yet WaitDeath or Death.
            if (CurrentHp > 0)
            {
                return false;
            }
            switch (Status)
            {
                case State.WaitDeath:
                case State.Death:
                    return false;
            }
            return true;
        }
    }

    //----------------------------------------------------
    // ここからUI 用

    /// <summary>
    /// ここよくわからない UIのためのパラメータ
    /// </summary>
    ComputeData _computeData;

	public int gaugeHp = 0;
    public bool IsGuts { get; set; }

    //----------------------------------------------------
    // ロック.

    int lockCount;


    public bool IsLock { get { return lockCount > 0; } }
    /// <summary>
    /// A locked unit is never destroyable; otherwise HP at zero or below decides.
    /// </summary>
    public bool CanDestroy { get { if (IsLock == true)return false; return CurrentHp <= 0; } }
    /// <summary>
    /// 子の場合の値は参照しないように。
    /// </summary>
    public UnitActor Actor { get; private set; }
    /// <summary>
    /// Both shortcuts read through Actor, which is null until BindComponent receives an actor.
    /// </summary>
    public CharacterModel Model { get { return Actor.CharacterModel; } }
    public CharacterAnimation Animation { get { return Actor.Animation; } }
    //----------------------------------------------------
    // 初期化.

    protected BattleUnit()
    {
    }

    public BattleUnit(string id, UnitType type, Unit.Parameter parameter)
        : base(id, type, parameter)
    {
        if (IsDummy)
        {
            // A dummy skips Initialize, so its helpers and HP are not set up.
            Status = State.Disable;
        }
        else
        {
            Initialize();
        }
    }

    public BattleUnit(Unit unit)
        : base(unit)
    {
        Initialize();
    }

    protected void Initialize()
    {
        activeSkillList = new List<CharacterSkill>();
        ResistAilmentRateMap = new Dictionary<AilmentSeries, float>();

        // Both fields start as the same object until the first PrepareSnapshot or ApplySnapshot
        // separates them.
        snapshot = new SyncParameter();
        previousSnapshot = snapshot;

        // The helpers must exist before the HP lines below, because CurrentMaxHp reads the common
        // effect and buff values.
        Ailment = new AilmentHelper(this);
        BuffOrDebuff = new BuffOrDebuffHelper(this);
        PassiveStatusEffect = new PassiveStatusEffect(this);

        CurrentHp = CurrentMaxHp;
        // Setting the gauge also raises the HP event with the full value.
        GaugeHp = CurrentMaxHp;
        CurrentSp = 0;

        BaseHate = BASE_HATE;
    }

    public int GenerateUniqueId(int partyIndex, int waveIndex)
    {
        int headValue = 0;
        if (IsPlayerSide)
        {
            headValue = 1;
        }
        else
        {
            headValue = 2;
        }
        // Sides 1 or 2 fill the 100000 place, wave plus one times 100 fills the hundreds and party
        // index plus one the units, e.g. player wave 0 party 2 gives 100103 and enemy wave 1 party
        // 0 gives 200201.
        UniqueId = headValue * 100000 + (waveIndex + 1) * BASE_HATE + (partyIndex + 1);
        PartyIndex = partyIndex;

        return UniqueId;
    }

    public void SetReady()
    {
        Status = State.Ready;
        IsWait = false;
    }

    public void SetSkipAction()
    {
        Status = State.Doing;
        IsWait = false;
    }

    public void SetWaitAction()
    {
        Status = State.Idle;
        IsWait = true;
        // Entering wait starts the reload at its full length, so WaitActionReloadProgress reads 0.
        WaitActionReloadTime = WAIT_ACTION_RELOAD_TIME;
    }

    //----------------------------------------------------
    // Reborn / Revive.

    public void Revive()
    {
        // A full revive refills HP and SP, clears guts and death counts, ailments and resist
        // timers, then refreshes the gauge and raises SP and ailment events.
        CurrentHp = CurrentMaxHp;
        CurrentSp = CurrentMaxSp;
        Snapshot.GutsCount = 0;
        Snapshot.DeathCount = 0;
        Snapshot.ResetAilments();
        Snapshot.ResetResists();
        ChangeStateForce(State.Idle);
        RefreshClientHp();
        RaiseSpEvent(CurrentSp);
        RaiseUpdateAilmentsEvent();
    }

    public BattleUnit ReviveInstant(int hp)
    {
        // Writes HP directly without the CurrentHp clamp and raises no gauge or SP events, unlike
        // Revive.
        snapshot.Hp = hp;
        snapshot.ResetAilments();
        snapshot.ResetResists();
        computeData.Revive();
        return this;
    }

    public BattleUnit ReviveInstant(int hp, int wt)
    {
        ReviveInstant(hp);
        // The new wait is the given time plus one normal action wait.
        WaitTime = wt + BattleUtil.ComputeNormalActionWaitTime(this);
        return this;
    }

    //----------------------------------------------------

    public void BindComponent(UnitActor actor)
    {
        if (actor == null)
        {
            Actor = null;
            return;
        }

        Actor = actor;
    }

    public override void SetLevelAndUpdateParameter(int level)
    {
        // The base recalculates stats first, so HP is refilled to the new maximum and the gauge
        // follows.
        base.SetLevelAndUpdateParameter(level);
        //体力初期化
        CurrentHp = CurrentMaxHp;
        GaugeHp = CurrentMaxHp;

    }

    public BattleParty AllyParty { get { return this.Battle.GetAllyParty(this); } }
    public BattleParty EnemyParty { get { return this.Battle.GetEnemyParty(this); } }
    public BattleParty GetAllyParty() { return this.Battle.GetAllyParty(this); }
    public BattleParty GetEnemyParty() { return this.Battle.GetEnemyParty(this); }

    public void SetOwner(BattlePlayer player)
    {
        defaultOwner = player;
        if (player.Guild != null)
        {
            // PassiveStatusEffect must already exist, so this only works on units that ran
            // Initialize.
            PassiveStatusEffect.AddGuildFacilityEffect(player.Guild);
        }
    }

    public void ChangeOwner(BattlePlayer player)
    {
        inheritOwner = player;
    }

    public BattlePlayer ValidateOwner()
    {
        if (!OwnerPlayer.IsValid())
        {
            // If the current owner is not valid, control passes to the battle's host player
            // through inheritOwner.
            ChangeOwner(Battle.HostPlayer);
        }

        return OwnerPlayer;
    }

    //----------------------------------------

    public void IncrementLock()
    {
        // Lock counting is unbounded in both directions; ResetTargetLock zeroes it, and only a
        // count above zero locks.
        lockCount++;
    }

    public void DecrementLock()
    {
        lockCount--;
    }

    public void ResetTargetLock()
    {
        lockCount = 0;
    }

    //----------------------------------------------------
    // シリアライズ向け.

    /// <summary>
    /// まだ必要かどうかわからないが
    /// 着弾時にダメージ加算を行うと、間のダメージが見えなくなるかもしれん
    /// </summary>
    public struct DamageResult
    {
        public DamageResult(SyncParameter parameter)
        {
            // Both HP fields start at the pre-damage value; IsDead and IsGuts start false.
            BeforeHp = (int)parameter.Hp;
            Hp = (int)parameter.Hp;
            IsDead = false;
            IsGuts = false;
        }
        public int BeforeHp { get; set; }
        public int Hp { get; set; }
        public bool IsDead { get; set; }
        public bool IsGuts { get; set; }

        public void SetHp(int hp)
        {
            Hp = hp;
            // Death is reported only on a transition from positive HP to zero or below, so a hit
            // on an already empty unit does not count as a kill.
            if (BeforeHp > 0 && hp <= 0)
            {
                IsDead = true;
            }
        }
    }

    /// <summary>
    /// ユニットの同期パラメータ
    /// </summary>
    public class SyncParameter : Photon.ICustomType
    {
        public List<Ailment> AilmentList;
        public List<RegistAilment> RegistList;

        /// <summary>
        /// Cached unit reference; when null, the Unit property looks it up in UnitManager by Id on
        /// first use.
        /// </summary>
        private BattleUnit _unit;

        public SyncParameter()
            : this(BattleUnit.NULL_UNIT_ID)
        {
        }

        public SyncParameter(int uniqueId)
        {
            Id = uniqueId;
            Hp = 0;
            Sp = 0;
            WaitTime = 0;
            TurnCount = 0;
            Hate = 0;
            GutsCount = 0;
            DeathCount = 0;
            AilmentList = new List<Ailment>();
            RegistList = new List<RegistAilment>();
        }

        public int Id { get; set; }
        /// <summary>
        /// Gameplay numbers are held as ObscuredInt and converted to int on the way in and out.
        /// </summary>
        public ObscuredInt Hp { get; set; }
        public ObscuredInt Sp { get; set; }
        public ObscuredInt Hate { get; set; }
        public ObscuredInt WaitTime { get; set; }
        public ObscuredInt TurnCount { get; set; }
        public ObscuredInt GutsCount { get; set; }
        public ObscuredInt DeathCount { get; set; }

        public BattleUnit Unit
        {
            get
            {
                if (_unit == null)
                {
                    _unit = UnitManager.Instance.GetUnit(Id);
                }
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }

        public SyncParameter Clone()
        {
            var parameter = new SyncParameter();
            parameter.Id = Id;
            parameter.Hp = Hp;
            parameter.Sp = Sp;
            parameter.WaitTime = WaitTime;
            parameter.TurnCount = TurnCount;
            parameter.Hate = Hate;
            parameter.GutsCount = GutsCount;
            parameter.DeathCount = DeathCount;
            // The lists are new instances holding the same elements, so adding or removing entries
            // in one snapshot does not affect the other.
            parameter.AilmentList = new List<Ailment>(AilmentList);
            parameter.RegistList = new List<RegistAilment>(RegistList);
            return parameter;
        }

        public void Serialize(Photon.CustomTypeBuffer buffer)
        {
            buffer.WriteInt(Id);
            buffer.WriteInt(Hp);
            // SP, turn count, hate, guts count and death count go out as 16-bit shorts, so each
            // must fit the short range to survive a round trip.
            buffer.WriteShort((short)(int)Sp);
            buffer.WriteInt(WaitTime);
            buffer.WriteShort((short)(int)TurnCount);
            buffer.WriteShort((short)(int)Hate);
            buffer.WriteShort((short)(int)GutsCount);
            buffer.WriteShort((short)(int)DeathCount);
            buffer.WriteCustomTypeList(AilmentList);
            buffer.WriteCustomTypeList(RegistList);
        }

        public void Deserialize(Photon.CustomTypeBuffer buffer)
        {
            // Fields must be read in exactly the order Serialize writes them, since the buffer
            // carries no field tags.
            Id = buffer.ReadInt();
            Hp = buffer.ReadInt();
            Sp = buffer.ReadShort();
            WaitTime = buffer.ReadInt();
            TurnCount = buffer.ReadShort();
            Hate = buffer.ReadShort();
            GutsCount = buffer.ReadShort();
            DeathCount = buffer.ReadShort();
            // The existing lists are passed to the reader along with the buffer.
            AilmentList = buffer.ReadCustomTypeList(AilmentList);
            RegistList = buffer.ReadCustomTypeList(RegistList);
        }

        public DamageResult DamageHp(int amount, bool isGuts = false)
        {
            // 体力を減らす.

            var result = new DamageResult(this);

            // Negative amounts heal; the result stays between 0 and the unit's current maximum HP.
            Hp = Mathf.Clamp(Hp - amount, 0, Unit.CurrentMaxHp);

            // 同フレーム内でのダメージ数.
            if (amount > 0)
            {
                // Only damage, not healing, adds to the per-frame total in the unit's ComputeData.
                Unit.computeData.damagePerFrame += amount;
            }

            // 死亡判定.

            if (Hp <= 0)
            {
                // A forced guts flag keeps the unit at 1 HP without using up a guts charge or
                // setting result.IsGuts.
                if (Unit.IsGuts || isGuts)
                {
                    // 気合い判定が優先.
                    Hp = 1;
                }
                else if (GutsCount < Unit.DyingStatusEffect.GutsCount)
                {
                    // 気合い
                    Hp = 1;
                    // Each guts use counts against the limit from DyingStatusEffect, e.g. a limit
                    // of 2 lets two lethal hits leave 1 HP and the third kill.
                    GutsCount++;

                    result.IsGuts = true;

                    // 演出
                    BattleEffectManager.Instance.ShowEffect(EffectType.Guts, Unit.Model);
                }
                else if (Unit.computeData.beforeHp > 0)
                {
                    // Marks the unit as a death candidate only if it had HP when the calculation
                    // began.
                    Unit.computeData.isDead = true;
                }
                // SetHp runs only in this branch, so for a hit that leaves HP above zero the
                // returned Hp equals BeforeHp.
                result.SetHp(Hp);
            }

            return result;
        }

        public DamageResult HealHp(int amount)
        {
            int healAmount = Mathf.Abs(amount);
            // The sign is normalized first, so any input heals, e.g. 30 or -30 both raise HP by 30
            // up to the maximum.
            return DamageHp(-healAmount);
        }

        public void ChargeSp(int amount)
        {
            Sp = Mathf.Clamp(Sp + amount, 0, Unit.CurrentMaxSp);
        }

        public void ResetAilments()
        {
            AilmentList.Clear();
        }

        public void ResetResists()
        {
            // Resist entries are reset in place rather than removed, so the list keeps its series.
            for (int i = 0; i < RegistList.Count; ++i)
            {
                RegistList[i].Reset();
            }
        }
    }

    /// <summary>
    /// Scratch state for one damage or action calculation on a unit, refilled by Initialize before
    /// each use.
    /// </summary>
    public class ComputeData
    {
        private BattleUnit unit;

        public int beforeHp;            //ダメージを受ける前のHP
        public int changeSp;            //一時的に保持しておく変化する値(加算する)
        public int damageHitCount;
        public int damagePerFrame;
        public bool isDead;             //死亡候補
        public bool CanGuard { get; private set; }
        public bool IsForceCritical { get; private set; }
        public List<Ailment> ailmentList;       //一時的に保持しておく状態

        public ComputeData(BattleUnit unit)
        {
            this.unit = unit;
            ailmentList = new List<Ailment>();
            // The constructor skips the guard and force-critical checks, so CanGuard stays false
            // until Initialize runs.
            InitializeCore();
        }

        public void Initialize()
        {
            InitializeCore();

            // ガード判定.
            CanGuard = !unit.Ailment.HasGuardDisable;
            IsForceCritical = unit.Ailment.HasForceCritical;
        }

        private void InitializeCore()
        {
            ailmentList.Clear();

            // Captures current HP so later damage can tell whether the unit was alive before it.
            beforeHp = unit.CurrentHp;
            changeSp = 0;
            damageHitCount = 0;
            damagePerFrame = 0;
            isDead = false;

            ailmentList.Clear();
        }

        // 生き返り
        public void Revive()
        {
            isDead = false;
            ailmentList.Clear();
            // After a revive guarding is allowed and forced criticals are cleared without
            // consulting ailments.
            CanGuard = true;
            IsForceCritical = false;
        }

        public void IncreaseSp(int amount)
        {
            // SP gains are kept only when ailments allow charging, while decreases always apply.
            if (unit.Ailment.CanChargeSkill)
            {
                changeSp += amount;
            }
        }

        public void DecreaseSp(int amount)
        {
            changeSp -= amount;
        }

        public void AddAilment(BattleUnit sourceUnit, Ailment ailment)
        {
            ailmentList.Add(ailment);

            // Each queued ailment is also recorded for the source unit in the measurement store.
            unit.Battle.MeasurementStore.SetAilment(sourceUnit, ailment);
        }
    }
}
