/*
 * Builds a monster battle unit from a quest enemy response and its wave slot. Create is the only
 * entry point, since the constructor is protected: it copies stats, collects this slot's drops and
 * calls Initialize, then sets attack parameters, ailment resistances, AI and actions before
 * setting HP, SP and idle state.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Assertions;
using API;
using UniLinq;
using UniRx;

public class BattleMonsterUnit : BattleUnit
{

    public const int ACTION_SP_CHARGE_VALUE = 20;
#pragma warning disable 0219
    public const int DAMAGE_SP_CAHRGE_VALUE = 10;
#pragma warning restore 0219

    /// <summary>
    /// SP gained on taking damage, indexed by hit count; counts past the end reuse the last entry.
    /// </summary>
    public static System.Collections.Generic.List<int> DAMAGE_SP_CHARGE_VALUE_LIST =
        new System.Collections.Generic.List<int> {
            0, 10, 12, 14, 16, 18, 20 };

    public EnemyAI EnemyAI { get; protected set; }

    public List<EnemyAction> ActionList { get; protected set; }

    public bool IsStageBoss { get; protected set; }

    static Func<MonsterMotionResponse, EnemyAction> createActionFromMotion;

    protected BattleMonsterUnit() { }

    /// <summary>
    /// 3 hits gives 14, 10 hits clamps to index 6 and gives 20, and a negative count gives 0.
    /// </summary>
    public static int GetDamageSpChargeValue(int hitCount)
    {
        hitCount = Mathf.Clamp(hitCount, 0, DAMAGE_SP_CHARGE_VALUE_LIST.Count - 1);

        return DAMAGE_SP_CHARGE_VALUE_LIST[hitCount];
    }

    void InitializeAttackParamList()
    {
        attackParamList = new List<BattleParamKeyMap>(1);

        BattleParamKeyMap map = new BattleParamKeyMap();
        map.SetValue(BattleParamKey.DmgRate, 1.0f);
        attackParamList.Add(map);
    }

    /// <summary>
    /// Keys are numeric strings parsed into AilmentSeries, so a non-numeric key throws; values must
    /// be boxed floats for the cast to succeed.
    /// </summary>
    void InitializeResistAilmentRate(QuestEnemyResponse enemyResponse)
    {
        foreach (KeyValuePair<string, object> kvp in (Dictionary<string, object>)enemyResponse.Master.ResistAilmentRates)
        {
            AilmentSeries ailmentSeries = (AilmentSeries)int.Parse(kvp.Key);
            float resistRate = (float)kvp.Value;

            ResistAilmentRateMap.Add(ailmentSeries, resistRate);
        }
    }

    /// <summary>
    /// The delegate is static, built on first use and shared by every monster; actions keep the
    /// order of the response's motions.
    /// </summary>
    void PrepareActionList(QuestEnemyResponse enemy)
    {
        List<MonsterMotionResponse> motions = enemy.Motions;

        if (createActionFromMotion == null)
        {
            createActionFromMotion = (response) => new EnemyAction(response);
        }

        ActionList = motions.Select(createActionFromMotion).ToList();
    }

    void PrepareAI(QuestEnemyResponse enemy)
    {
        this.EnemyAI = new EnemyAI(this, (Dictionary<string, object>)enemy.Ai);
    }

    public static BattleMonsterUnit Create(QuestEnemyResponse enemy, WaveEnemyInfoResponse enemyInfo, List<DropItemResponse> dropItems)
    {
        BattleMonsterUnit monster = new BattleMonsterUnit();

        monster.Id = enemy.Id.ToString();
        monster.MasterId = enemy.Master.Id;

        monster.Type = UnitType.Monster;

        monster.MaxHp = enemy.Hp;
        monster.MaxSp = enemy.MaxSp;
        monster.Attack = enemy.Atk;
        monster.DfRate = enemy.DfRate;
        monster.Speed = enemy.Speed;
        monster.IsShowRareEffect = enemy.IsShowRareEffect;
        monster.IsStageBoss = enemy.IsStageBoss;

        monster.Master = UnitMasterData.CreateMonster(enemy.Master);
        monster.Level = 1;
        monster.SkillLevel = 0;
        monster.JobType = global::JobType.None;

        // Only drops whose ParentId matches this wave slot's id belong to this monster.
        var dropsForEnemy = dropItems.Where(dropItem => dropItem.ParentId == enemyInfo.Id).ToList();

        monster.DropItem = new DropItem();
        monster.DropItem.Prepare(enemyInfo.Coin, dropsForEnemy);

        monster.Initialize();

        monster.InitializeAttackParamList();
        monster.InitializeResistAilmentRate(enemy);
        monster.PrepareAI(enemy);
        monster.PrepareActionList(enemy);

        // HP starts full at CurrentMaxHp once setup is done, while SP comes from the response
        // rather than starting full.
        monster.CurrentHp = monster.CurrentMaxHp;
        monster.CurrentSp = enemy.Sp;
        monster.Status = Unit.State.Idle;

        monster.PositionId = enemyInfo.PositionId;

        // 会心は10%で固定
        monster.BaseCriticalRate = 0.1f;

        return monster;
    }

    /// <summary>
    /// True only when the AI has a special action and SP has reached the current maximum, e.g. SP
    /// 100 of 100.
    /// </summary>
    public bool IsAngry
    {
        get
        {
            return (EnemyAI.HasSpecialAction && CurrentSp >= CurrentMaxSp);
        }
    }

    /// <summary>
    /// Subscribing adds a handler to spDelegate and disposing removes it; each call makes a new
    /// observable.
    /// </summary>
    public IObservable<int> OnChangeSpAsObservable()
    {
        return Observable.FromEvent<int>(
            h => this.spDelegate += h,
            h => spDelegate -= h);
    }
}
