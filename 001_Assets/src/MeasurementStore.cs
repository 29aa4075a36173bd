/*
 * Collects battle statistics for a results record. As events happen, the battle calls the counting
 * methods for turns, attacks, skills, combos, chains, guards, damage, heals, ailments, deaths and
 * sphere use. Each of these writes into one Snapshot, which holds battle-wide counters plus one
 * PlayerScore per player. Read-only properties expose the counters, summing or taking the maximum
 * over PlayerScore entries where a value is kept per player, and ToHash packs them into a
 * string-keyed dictionary. The Snapshot can be handed to and taken back from a BattleSnapshot, or
 * written to and read from a CustomTypeBuffer, so all measured state lives in that one object.
 */
using System.Collections.Generic;
using System.Linq;

using Photon;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 計測関連。
/// </summary>
public class MeasurementStore : BattleStoreBase
{
    /// <summary>
    /// Holds every measured value as ObscuredInt fields. Battle-wide totals sit directly on it,
    /// while per-player values sit in players, whose positions are the player indexes used by the
    /// store's methods. It implements Photon's ICustomType through Serialize and Deserialize, which
    /// must stay in step field by field.
    /// </summary>
    public class Snapshot : ICustomType
    {
        // 基本。
        public ObscuredInt turnCount;
        /// <summary>
        /// Hero counters only advance for player-side units, as checked in IncrementTurnCount,
        /// DoAttack, DoSkill and DoWait.
        /// </summary>
        public ObscuredInt heroActionCount;
        public ObscuredInt heroAttackCount;
        public ObscuredInt heroSkillCount;
        public ObscuredInt heroWaitCount;
        /// <summary>
        /// Stored as a count but read as a flag: IsSkillFinish is true once any player-side skill
        /// has finished, i.e. once the value is above zero.
        /// </summary>
        public ObscuredInt skillFinish;

        // コンボ。
        public ObscuredInt comboMaxCount;
        /// <summary>
        /// Incremented by ResetCombo, so each reset counts as one lost combo.
        /// </summary>
        public ObscuredInt comboLostCount;

        // ダメージ。
        public ObscuredInt chainMaxCount;

        // ガード。
        public ObscuredInt guardPerfectCount;
        public ObscuredInt guardGoodCount;
        public ObscuredInt guardTrialCount;

        /// <summary>
        /// chainDamage and comboDamage are running totals of player-side damage since the last
        /// ResetChain or ResetCombo; the Max fields keep the highest running total reached.
        /// </summary>
        public ObscuredInt chainDamage;
        public ObscuredInt chainMaxDamage;
        public ObscuredInt comboDamage;
        public ObscuredInt comboMaxDamage;

        // 被ダメージ。
        public ObscuredInt takeMaxDamage;
        /// <summary>
        /// Taken-damage values only include hits whose source is not player-side, as routed by
        /// Damage.
        /// </summary>
        public ObscuredInt takeTotalDamage;

        // 被状態。
        public ObscuredInt takeAilmentCount;
        /// <summary>
        /// No taken-buff counter exists; TakeAilment ignores the Buff type.
        /// </summary>
        public ObscuredInt takeDebuffCount;

        // スフィア使用回数。
        public ObscuredInt sphereUseCount;

        // プレイヤー情報。
        public List<PlayerScore> players;

        /// <summary>
        /// 空のスナップショットを作る。
        /// </summary>
        public Snapshot()
        {
            // Leaves players empty; Deserialize fills it from the buffer's player count.
            Initialize();
        }

        /// <summary>
        /// スナップショットを作る。
        /// </summary>
        public Snapshot(BattleStoreBase parent)
        {
            Initialize();

            // プレイヤーの数だけ用意する。
            for (var i = 0; i < parent.Battle.PlayerList.Count; i++)
            {
                // One entry per battle player, so indexes such as OwnerPlayerIndex must be below
                // PlayerList.Count or the list lookup throws.
                players.Add(new PlayerScore());
            }
        }

        private void Initialize()
        {
            turnCount = 0;
            heroActionCount = 0;
            heroAttackCount = 0;
            heroSkillCount = 0;
            heroWaitCount = 0;
            skillFinish = 0;

            comboMaxCount = 0;
            comboLostCount = 0;

            chainMaxCount = 0;

            guardPerfectCount = 0;
            guardGoodCount = 0;
            guardTrialCount = 0;

            chainDamage = 0;
            chainMaxDamage = 0;
            comboDamage = 0;
            comboMaxDamage = 0;

            takeMaxDamage = 0;
            takeTotalDamage = 0;

            takeAilmentCount = 0;
            takeDebuffCount = 0;

            sphereUseCount = 0;

            players = new List<PlayerScore>();
        }

        public void Serialize(CustomTypeBuffer buffer)
        {
            // Counts are written as 16-bit shorts and damage or heal values as 32-bit ints.
            // Deserialize reads them back in exactly this order and width, so any added, removed
            // or reordered field must change both methods together.
            buffer.WriteShort((short)(int)turnCount);
            buffer.WriteShort((short)(int)heroActionCount);
            buffer.WriteShort((short)(int)heroAttackCount);
            buffer.WriteShort((short)(int)heroSkillCount);
            buffer.WriteShort((short)(int)heroWaitCount);
            buffer.WriteShort((short)(int)skillFinish);

            buffer.WriteShort((short)(int)comboMaxCount);
            buffer.WriteShort((short)(int)comboLostCount);

            buffer.WriteShort((short)(int)chainMaxCount);

            buffer.WriteShort((short)(int)guardPerfectCount);
            buffer.WriteShort((short)(int)guardGoodCount);
            buffer.WriteShort((short)(int)guardTrialCount);

            buffer.WriteInt(chainDamage);
            buffer.WriteInt(chainMaxDamage);
            buffer.WriteInt(comboDamage);
            buffer.WriteInt(comboMaxDamage);

            buffer.WriteInt(takeMaxDamage);
            buffer.WriteInt(takeTotalDamage);

            buffer.WriteShort((short)(int)takeAilmentCount);
            buffer.WriteShort((short)(int)takeDebuffCount);

            buffer.WriteShort((short)(int)sphereUseCount);

            // The player count precedes the per-player blocks so Deserialize knows how many to
            // read; each block holds 13 values.
            buffer.WriteShort((short)players.Count);
            for (var i = 0; i < players.Count; i++)
            {
                var player = players[i];

                buffer.WriteShort((short)(int)player.chainSuccess);
                buffer.WriteShort((short)(int)player.chainTotal);
                buffer.WriteShort((short)(int)player.chainOverKill);

                buffer.WriteShort((short)(int)player.guardPerfect);
                buffer.WriteShort((short)(int)player.guardGood);
                buffer.WriteShort((short)(int)player.guardTotal);

                buffer.WriteInt(player.damageMax);
                buffer.WriteInt(player.damageTotal);
                buffer.WriteInt(player.healTotal);

                buffer.WriteShort((short)(int)player.giveAilment);
                buffer.WriteShort((short)(int)player.giveBuff);
                buffer.WriteShort((short)(int)player.giveDebuff);

                buffer.WriteShort((short)(int)player.deadCount);
            }
        }

        public void Deserialize(CustomTypeBuffer buffer)
        {
            turnCount = buffer.ReadShort();
            heroActionCount = buffer.ReadShort();
            heroAttackCount = buffer.ReadShort();
            heroSkillCount = buffer.ReadShort();
            heroWaitCount = buffer.ReadShort();
            skillFinish = buffer.ReadShort();

            comboMaxCount = buffer.ReadShort();
            comboLostCount = buffer.ReadShort();

            chainMaxCount = buffer.ReadShort();

            guardPerfectCount = buffer.ReadShort();
            guardGoodCount = buffer.ReadShort();
            guardTrialCount = buffer.ReadShort();

            chainDamage = buffer.ReadInt();
            chainMaxDamage = buffer.ReadInt();
            comboDamage = buffer.ReadInt();
            comboMaxDamage = buffer.ReadInt();

            takeMaxDamage = buffer.ReadInt();
            takeTotalDamage = buffer.ReadInt();

            takeAilmentCount = buffer.ReadShort();
            takeDebuffCount = buffer.ReadShort();

            sphereUseCount = buffer.ReadShort();

            // Clearing and then adding new PlayerScore objects means references returned earlier
            // by GetPlayerScore no longer point into this snapshot.
            var playerCount = buffer.ReadShort();
            players.Clear();
            for (var i = 0; i < playerCount; i++)
            {
                var player = new PlayerScore();

                player.chainSuccess = buffer.ReadShort();
                player.chainTotal = buffer.ReadShort();
                player.chainOverKill = buffer.ReadShort();

                player.guardPerfect = buffer.ReadShort();
                player.guardGood = buffer.ReadShort();
                player.guardTotal = buffer.ReadShort();

                player.damageMax = buffer.ReadInt();
                player.damageTotal = buffer.ReadInt();
                player.healTotal = buffer.ReadInt();

                player.giveAilment = buffer.ReadShort();
                player.giveBuff = buffer.ReadShort();
                player.giveDebuff = buffer.ReadShort();

                player.deadCount = buffer.ReadShort();

                players.Add(player);
            }
        }
    }
    /// <summary>
    /// The only state the store holds; every counter method and property goes through it, and
    /// ApplySnapshot can swap it for another instance.
    /// </summary>
    Snapshot snapshot;

    // プレイヤースコア。
    public class PlayerScore
    {
        // チェイン成功回数。
        public ObscuredInt chainSuccess;
        // チェイン試行回数。
        public ObscuredInt chainTotal;
        // チェインでの討伐回数。
        public ObscuredInt chainOverKill;

        /// <summary>
        /// guardPerfect counts Perfect, Perfect2 and Perfect3 results together; guardTotal counts
        /// every guard attempt, including results that are neither perfect nor good.
        /// </summary>
        public ObscuredInt guardPerfect;
        public ObscuredInt guardGood;
        public ObscuredInt guardTotal;
        /// <summary>
        /// damageMax is the largest single hit and damageTotal the sum of all hits by this player's
        /// units.
        /// </summary>
        public ObscuredInt damageMax;
        public ObscuredInt damageTotal;
        public ObscuredInt healTotal;

        public ObscuredInt giveAilment;
        public ObscuredInt giveBuff;
        public ObscuredInt giveDebuff;

        /// <summary>
        /// Counts deaths of units owned by this player, via SetDeadCount.
        /// </summary>
        public ObscuredInt deadCount;

        public PlayerScore()
        {
            chainSuccess = 0;
            chainTotal = 0;
            chainOverKill = 0;

            guardPerfect = 0;
            guardGood = 0;
            guardTotal = 0;
            damageMax = 0;
            damageTotal = 0;
            healTotal = 0;

            giveAilment = 0;
            giveBuff = 0;
            giveDebuff = 0;

            deadCount = 0;
        }
    }

    /// <summary>
    /// コンストラクタ。
    /// </summary>
    public MeasurementStore(Battle battle) : base(battle)
    {
        // The player list is sized from Battle.PlayerList at this moment; players added later get
        // no PlayerScore entry.
        snapshot = new Snapshot(this);
    }

    // 最大コンボ数。
    public int MaxComboCount
    {
        get { return snapshot.comboMaxCount; }
    }

    // コンボが切れた回数。
    public int ComboLostCount
    {
        get { return snapshot.comboLostCount; }
    }

    // 最大チェイン数。
    public int MaxChainCount
    {
        get { return snapshot.chainMaxCount; }
    }

    // チェイン発動成功回数。
    public int ChainSuccessCount
    {
        // Per-player values are summed across all players, e.g. chainSuccess of 3 and 5 gives 8.
        get { return snapshot.players.Sum(x => x.chainSuccess); }
    }

    // チェインによるオーバーキル回数。
    public int ChainOverKillCount
    {
        get { return snapshot.players.Sum(x => x.chainOverKill); }
    }

    // チェイン試行回数。
    public int ChainTrialCount
    {
        get { return snapshot.players.Sum(x => x.chainTotal); }
    }

    // 完全ガード回数。
    public int GuardPerfectCount
    {
        get { return snapshot.players.Sum(x => x.guardPerfect); }
    }

    // ガード回数。
    public int GuardGoodCount
    {
        get { return snapshot.players.Sum(x => x.guardGood); }
    }

    // ガード試行回数。
    public int GuardTrialCount
    {
        get { return snapshot.players.Sum(x => x.guardTotal); }
    }

    // ガード成功回数。
    public int GuardSuccessCount
    {
        // Success combines both grades: 2 perfect plus 4 good gives 6, independent of
        // GuardTrialCount.
        get { return GuardPerfectCount + GuardGoodCount; }
    }

    // 最大ダメージ。
    public int MaxDamage
    {
        // Takes the largest per-player damageMax rather than a sum; Enumerable.Max throws on an
        // empty sequence, so this needs at least one player.
        get { return snapshot.players.Max(x => x.damageMax); }
    }

    // ダメージ総数。
    public int TotalDamage
    {
        get { return snapshot.players.Sum(x => x.damageTotal); }
    }

    // 回復総数。
    public int TotalHeal
    {
        get { return snapshot.players.Sum(x => x.healTotal); }
    }

    // チェインダメージ。
    public int ChainDamage
    {
        get { return snapshot.chainDamage; }
    }

    // 最大チェインダメージ。
    public int ChainMaxDamage
    {
        get { return snapshot.chainMaxDamage; }
    }

    // コンボダメージ。
    public int ComboDamage
    {
        get { return snapshot.comboDamage; }
    }

    // 最大コンボダメージ。
    public int ComboMaxDamage
    {
        get { return snapshot.comboMaxDamage; }
    }

    // 状態異常を与えた回数。
    public int GiveAilmentCount
    {
        get { return snapshot.players.Sum(x => x.giveAilment); }
    }

    // バフを与えた回数。
    public int GiveBuffCount
    {
        get { return snapshot.players.Sum(x => x.giveBuff); }
    }

    // デバフを与えた回数。
    public int GiveDebuffCount
    {
        get { return snapshot.players.Sum(x => x.giveDebuff); }
    }

    // 死亡回数。
    public int DeadCount
    {
        get { return snapshot.players.Sum(x => x.deadCount); }
    }

    // 最大被ダメージ。
    public int TakeMaxDamage
    {
        get { return snapshot.takeMaxDamage; }
    }

    // 総被ダメージ。
    public int TakeTotalDamage
    {
        get { return snapshot.takeTotalDamage; }
    }

    // 被状態異常回数。
    public int TakeAilmentCount
    {
        get { return snapshot.takeAilmentCount; }
    }

    // 被デバフ回数。
    public int TakeDebuffCount
    {
        get { return snapshot.takeDebuffCount; }
    }

    // ターン数。
    public int TurnCount
    {
        get { return snapshot.turnCount; }
    }

    // ヒーローの行動回数。
    public int HeroActionCount
    {
        get { return snapshot.heroActionCount; }
    }

    // ヒーローの攻撃回数。
    public int HeroAttackCount
    {
        get { return snapshot.heroAttackCount; }
    }

    // ヒーローのスキル回数。
    public int HeroSkillCount
    {
        get { return snapshot.heroSkillCount; }
    }

    // ヒーローの待機回数。
    public int HeroWaitCount
    {
        get { return snapshot.heroWaitCount; }
    }

    // スキルを終了させた。 
    public bool IsSkillFinish
    {
        get { return snapshot.skillFinish > 0; }
    }

    // スフィア使用回数。
    public int SphereUseCount
    {
        get { return snapshot.sphereUseCount; }
    }

    /// <summary>
    /// プレイヤースコア情報を返す。
    /// </summary>
    public PlayerScore GetPlayerScore(int playerIndex)
    {
        // Returns the live PlayerScore, so changes made through it alter the store's results; an
        // out-of-range index throws.
        return snapshot.players[playerIndex];
    }

    // ターン数を加算。
    public void IncrementTurnCount(BattleUnit sourceUnit)
    {
        // Counts every call regardless of side, while heroActionCount only counts player-side
        // units, so TurnCount can exceed HeroActionCount.
        snapshot.turnCount++;
        if (sourceUnit.IsPlayerSide)
        {
            snapshot.heroActionCount++;
        }
    }

    // 攻撃した。
    public void DoAttack(BattleUnit sourceUnit)
    {
        if (sourceUnit.IsPlayerSide)
        {
            snapshot.heroAttackCount++;
        }
    }

    // スキルを使った。
    public void DoSkill(BattleUnit sourceUnit, bool isSkillFinish)
    {
        if (sourceUnit.IsPlayerSide)
        {
            snapshot.heroSkillCount++;

            // A finished skill is only recorded inside the player-side branch; finishes by other
            // units are ignored.
            if (isSkillFinish)
            {
                snapshot.skillFinish++;
            }
        }
    }

    // 待機した。
    public void DoWait(BattleUnit sourceUnit)
    {
        if (sourceUnit.IsPlayerSide)
        {
            snapshot.heroWaitCount++;
        }
    }

    // コンボを更新する。
    public void UpdateCombo(int comboCount)
    {
        // Keeps the highest combo seen; smaller or equal values leave it unchanged.
        if (snapshot.comboMaxCount < comboCount)
        {
            snapshot.comboMaxCount = comboCount;
        }
    }

    // チェインを更新する。
    public void UpdateChain(BattleUnit unit, int chainCount, bool isChain, bool isOverKill)
    {
        var score = snapshot.players[unit.OwnerPlayerIndex];

        // Every call counts as an attempt, successes need isChain, and overkills are only counted
        // for successful chains, so this method keeps chainOverKill ≤ chainSuccess ≤ chainTotal.
        score.chainTotal++;

        if (isChain)
        {
            score.chainSuccess++;

            if (isOverKill)
            {
                score.chainOverKill++;
            }
        }

        // chainMaxCount is battle-wide, not per player, and is updated even when isChain is false.
        if (snapshot.chainMaxCount < chainCount)
        {
            snapshot.chainMaxCount = chainCount;
        }
    }

    // ガードを更新する。
    public void UpdateGuard(int playerIndex, GuardResult guardResult)
    {
        var score = snapshot.players[playerIndex];
        score.guardTotal++;

        // Results other than the three Perfect values and Good only add to guardTotal.
        switch (guardResult)
        {
            case GuardResult.Perfect:
            case GuardResult.Perfect2:
            case GuardResult.Perfect3:
                score.guardPerfect++;
                break;
            case GuardResult.Good:
                score.guardGood++;
                break;
        }
    }

    // ダメージを与えた。
    public void Damage(BattleUnit sourceUnit, int amount)
    {
        // Damage with no source unit is not recorded at all.
        if (sourceUnit == null)
        {
            return;
        }

        // 誰が与えたかによって処理が異なる。
        if (sourceUnit.IsPlayerSide)
        {
            GiveDamage(sourceUnit, amount);
        }
        else
        {
            TakeDamage(sourceUnit, amount);
        }
    }

    // 与えたダメージを加算する。
    public void GiveDamage(BattleUnit sourceUnit, int amount)
    {
        // Example: hits of 100 then 250 give damageTotal 350 and damageMax 250.
        var score = snapshot.players[sourceUnit.OwnerPlayerIndex];
        score.damageTotal += amount;

        if (score.damageMax < amount)
        {
            score.damageMax = amount;
        }

        // Chain and combo totals keep accumulating until ResetChain or ResetCombo. With hits of
        // 100 and 200, chainDamage is 300 and chainMaxDamage is 300. After ResetChain, a hit of 50
        // makes chainDamage 50 while chainMaxDamage stays 300.
        snapshot.chainDamage += amount;
        if (snapshot.chainMaxDamage < snapshot.chainDamage)
        {
            snapshot.chainMaxDamage = snapshot.chainDamage;
        }

        snapshot.comboDamage += amount;
        if (snapshot.comboMaxDamage < snapshot.comboDamage)
        {
            snapshot.comboMaxDamage = snapshot.comboDamage;
        }
    }

    // 受けたダメージを加算する。
    public void TakeDamage(BattleUnit sourceUnit, int amount)
    {
        // sourceUnit is not used; all taken damage is pooled into battle-wide values rather than
        // per player.
        snapshot.takeTotalDamage += amount;

        if (snapshot.takeMaxDamage < amount)
        {
            snapshot.takeMaxDamage = amount;
        }
    }

    // 回復させた。
    public void Heal(BattleUnit sourceUnit, int amount)
    {
        if (sourceUnit == null)
        {
            return;
        }

        // 自分の勢力のユニットなら加算する。
        if (sourceUnit.IsPlayerSide)
        {
            // Heals from units not on the player side are dropped, unlike Damage and SetAilment,
            // which record the other side as taken.
            var score = snapshot.players[sourceUnit.OwnerPlayerIndex];
            score.healTotal += amount;
        }
    }

    // 状態を付加した。
    public void SetAilment(BattleUnit sourceUnit, Ailment ailment)
    {
        if (sourceUnit == null)
        {
            return;
        }

        if (sourceUnit.IsPlayerSide)
        {
            GiveAilment(sourceUnit, ailment);
        }
        else
        {
            TakeAilment(sourceUnit, ailment);
        }

    }

    // 与えた状態異常・バフ・デバフカウントを加算する。
    public void GiveAilment(BattleUnit sourceUnit, Ailment ailment)
    {
        var score = snapshot.players[sourceUnit.OwnerPlayerIndex];

        // Ailment types other than Ailment, Buff and Debuff are not counted.
        switch (ailment.Type)
        {
            case AilmentType.Ailment:
                score.giveAilment++;
                break;
            case AilmentType.Buff:
                score.giveBuff++;
                break;
            case AilmentType.Debuff:
                score.giveDebuff++;
                break;
        }
    }

    // 受けた状態異常を加算する。
    public void TakeAilment(BattleUnit sourceUnit, Ailment ailment)
    {
        // Buffs applied by non-player-side units are not counted.
        switch (ailment.Type)
        {
            case AilmentType.Ailment:
                snapshot.takeAilmentCount++;
                break;
            case AilmentType.Debuff:
                snapshot.takeDebuffCount++;
                break;
        }
    }

    // 死亡回数を加算する。
    public void SetDeadCount(BattleUnit deadUnit)
    {
        // Counted for the dead unit's owner; this indexes players directly, so the unit must
        // belong to one of the measured players.
        var score = snapshot.players[deadUnit.OwnerPlayerIndex];
        score.deadCount++;
    }

    // スフィア使用回数を加算する。
    public void UseSphere()
    {
        snapshot.sphereUseCount++;
    }

    // コンボをリセットする。
    public void ResetCombo()
    {
        // Each reset counts as a lost combo and zeroes the running combo damage; comboMaxDamage
        // keeps its highest value.
        snapshot.comboLostCount++;
        snapshot.comboDamage = 0;
    }

    // チェインダメージをリセットする。
    public void ResetChain()
    {
        // Only zeroes the running chain damage; chainMaxDamage and chainMaxCount are kept.
        snapshot.chainDamage = 0;
    }

    /// <summary>
    /// スナップショットを登録する。
    /// </summary>
    public void RegisterSnapshot(BattleSnapshot snapshot)
    {
        // Passes the live Snapshot instance, not a new one built here.
        snapshot.SetMeasurementSnapshot(this.snapshot);
    }

    /// <summary>
    /// スナップショットを適用する。
    /// </summary>
    public void ApplySnapshot(BattleSnapshot snapshot)
    {
        // Without the Measurement flag the current snapshot is kept; with it, the store switches
        // to the BattleSnapshot's Measurement object.
        if (snapshot.HasKey(BattleSnapshot.DirtyFlag.Measurement))
        {
            this.snapshot = snapshot.Measurement;
        }
    }

    /// <summary>
    /// シリアライズ。
    /// </summary>
    public void SerializePrefs(CustomTypeBuffer buffer)
    {
        // The format is defined by Snapshot.Serialize; DeserializePrefs must read a buffer written
        // by this method.
        snapshot.Serialize(buffer);
    }

    /// <summary>
    /// デシリアライズ。
    /// </summary>
    public void DeserializePrefs(CustomTypeBuffer buffer)
    {
        // Overwrites the counters in the current Snapshot and rebuilds its player list from the
        // buffer.
        snapshot.Deserialize(buffer);
    }

    // 記録情報をハッシュにして返す。
    public Dictionary<string, object> ToHash()
    {
        // 生存者数を求める。
        var surviveCount = Battle.HeroParty.AssignedUnits.Count(x => x.CurrentHp > 0);

        // surviveCount is computed from the hero party's current HP at call time and is not part
        // of the Snapshot, so it is never serialized. The running ChainDamage and ComboDamage
        // values and the overkill count are not included in the dictionary.
        return new Dictionary<string, object>
        {
            { "combo_max", MaxComboCount },
            { "combo_lost", ComboLostCount },

            { "chain_max", MaxChainCount },
            { "chain_success", ChainSuccessCount },
            { "chain_total", ChainTrialCount },

            { "guard_perfect", GuardPerfectCount },
            { "guard_good", GuardGoodCount },
            { "guard_total", GuardTrialCount },

            { "damage_max", MaxDamage },
            { "damage_total", TotalDamage },
            { "heal_total", TotalHeal },

            { "chain_damage_max", ChainMaxDamage },
            { "combo_damage_max", ComboMaxDamage },

            { "give_ailment", GiveAilmentCount },
            { "give_buff", GiveBuffCount },
            { "give_debuff", GiveDebuffCount },

            { "dead", DeadCount },

            { "take_damage_max", TakeMaxDamage },
            { "take_damage_total", TakeTotalDamage },

            { "take_ailment", TakeAilmentCount },
            { "take_debuff", TakeDebuffCount },

            { "turn_count", TurnCount },

            { "hero_action_count", HeroActionCount },
            { "attack_count", HeroAttackCount },
            { "skill_count", HeroSkillCount },
            { "wait_count", HeroWaitCount },
            { "is_skill_finish", IsSkillFinish },

            { "sphere_use", SphereUseCount },
            { "survive_count", surviveCount },
        };
    }
}
