/*
 * Keeps a battle's hero and monster parties plus an id-to-unit map built from both, and runs
 * per-turn bookkeeping on those units. Replacing either party rebuilds UnitMap, and lookups,
 * live-unit queries, snapshot application and ailment processing all go through that map. Party
 * state is written to and read back from a Photon buffer in hero-then-monster order, and owner
 * changes are published as an observable stream.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UniRx;

public class UnitStore : BattleStoreBase
{
    public readonly int[] HERO_POSITIONS = new int[] { 1, 5, 9, 10, 14, 18 };

    private Subject<BattleUnit> onChangeUnitOwnerPublisher = new Subject<BattleUnit>();

    public UnitStore(Battle battle) : base(battle)
    {
        UnitMap = new Dictionary<int, BattleUnit>(16);
        HeroParty = new BattleParty();
        MonsterParty = new BattleParty();
    }

    public Dictionary<int, BattleUnit> UnitMap { get; private set; }

    public BattleParty HeroParty { get; private set; }

    public BattleParty MonsterParty { get; private set; }

    public void SetHeroParty(BattleParty party)
    {
        HeroParty = party;
        // Rebuilds the whole map from both parties, so a party's units can only be found after
        // that party is set.
        UpdateUnitMap();
    }

    public void SetMonsterParty(Wave wave)
    {
        MonsterParty = wave.MonsterParty;
        UpdateUnitMap();
    }

    private void UpdateUnitMap()
    {
        UnitMap.Clear();
        if (HeroParty != null) {
            foreach (var unit in HeroParty.AssignedUnits) {
                // Dictionary.Add throws if two assigned units share a UniqueId, across heroes and
                // monsters alike.
                UnitMap.Add(unit.UniqueId, unit);
            }
        }

        if (MonsterParty != null) {
            foreach (var unit in MonsterParty.AssignedUnits) {
                UnitMap.Add(unit.UniqueId, unit);
            }
        }
    }

    public void SerializePrefs(Photon.CustomTypeBuffer buffer)
    {
        SerializeUnitParty(buffer, HeroParty);
        SerializeUnitParty(buffer, MonsterParty);
    }

    public void DeserializePrefs(Photon.CustomTypeBuffer buffer)
    {
        DeserializeUnitParty(buffer, HeroParty);
        DeserializeUnitParty(buffer, MonsterParty);
    }

    public void SerializeUnitParty(Photon.CustomTypeBuffer buffer, BattleParty party)
    {
        // Layout: a count, then one SyncParameter per assigned unit; DeserializeUnitParty reads it
        // back in the same shape.
        buffer.WriteInt(party.AssignedCount);
        foreach (var unit in party.AssignedUnits) {
            buffer.WriteCustomType<BattleUnit.SyncParameter>(unit.Snapshot);
        }
    }

    public BattleParty DeserializeUnitParty(Photon.CustomTypeBuffer buffer, BattleParty party)
    {
        int count = buffer.ReadInt();
        for (int i = 0; i < count; i++) {
            BattleUnit.SyncParameter param = buffer.ReadCustomType<BattleUnit.SyncParameter>();
            // Every entry is read even when no unit matches its Id, keeping the buffer position
            // aligned; only matched units are updated.
            BattleUnit unit = party.Find(param.Id);
            if (unit != null) {
                unit.ApplySnapshot(param, false);
                // The HP gauge jumps to the restored HP, and SP and ailment events are raised so
                // listeners refresh.
                unit.GaugeHp = unit.CurrentHp;
                unit.RaiseSpEvent();
                unit.RaiseUpdateAilmentsEvent();
            }
        }

        return party;
    }

    public IEnumerable<BattleUnit> Units
    {
        get { return UnitMap.Values; }
    }

    public IEnumerable<BattleUnit> LiveUnits
    {
        // Filtered lazily, so each enumeration reflects current HP and yields only units above 0.
        get { return UnitMap.Values.Where(x => x.CurrentHp > 0); }
    }

    public BattleUnit FindUnit(int uniqueId)
    {
        // Both the null-unit id and an unknown id return null rather than throwing.
        if (uniqueId == BattleUnit.NULL_UNIT_ID) {
            return null;
        }

        if (!UnitMap.ContainsKey(uniqueId)) {
            return null;
        }

        return UnitMap[uniqueId];
    }

    public void BeginTurnActionInServer(BattleUnit sourceUnit)
    {
        // Resets each unit's compute data and refreshes its passive cache, then refreshes both
        // parties' field effect caches.
        foreach (var unit in Units) {
            unit.computeData.Initialize();
            unit.PassiveStatusEffect.RefreshCache(false);
        }

        HeroParty.FieldStatusEffect.RefreshCache(false);
        MonsterParty.FieldStatusEffect.RefreshCache(false);
    }

    public void EndTurnActionInServer()
    {
        foreach (var unit in Battle.UnitStore.Units) {
            unit.computeData.Initialize();
        }
    }

    public void ApplySnapshot(BattleSnapshot snapshot, bool isNotify = false)
    {
        if (snapshot.UnitSnapshotMap == null) {
            return;
        }

        // Units missing from UnitMap are skipped. Afterwards every unit's passive and buff caches
        // and both field caches are refreshed, not just those of the updated units.
        foreach (var param in snapshot.UnitSnapshotMap.Values) {
            BattleUnit unit = FindUnit(param.Id);
            if (unit != null) {
                unit.ApplySnapshot(param, isNotify);
            }
        }

        foreach (var unit in Units) {
            unit.PassiveStatusEffect.RefreshCache(false);
            unit.BuffOrDebuff.RefreshCache();
        }

        HeroParty.FieldStatusEffect.RefreshCache(false);
        MonsterParty.FieldStatusEffect.RefreshCache(false);
    }

    public void ApplyComputedAilments(TurnActionCommand command)
    {
        ApplyComputedAilments(command.Snapshot, command.CurrentTime);
    }

    public void ApplyComputedAilments(BattleSnapshot snapshot, int currentWaitTime)
    {
        IEnumerable<BattleUnit> units = Battle.UnitStore.Units;
        foreach (var unit in units) {
            // First pass: drops finished ailments and registers each affected unit with the
            // snapshot.
            int removedCount = unit.AilmentList.RemoveAll(x => x.IsOver);
            if (removedCount > 0) {
                unit.RegisterSnapshot(snapshot);
            }
        }

        var seriesMap = new Dictionary<AilmentSeries, Ailment>();
        foreach (var unit in units) {
            // Second pass: the unit is registered with the snapshot before its SP or ailments
            // change.
            if (unit.computeData.changeSp != 0) {
                unit.RegisterSnapshot(snapshot);
                unit.CurrentSp += unit.computeData.changeSp;
            }

            seriesMap.Clear();
            if (unit.computeData.ailmentList.Count == 0) {
                continue;
            }

            unit.RegisterSnapshot(snapshot);
            foreach (var ailment in unit.computeData.ailmentList) {
                unit.Ailment.AddAilmentWithoutResist(ailment, currentWaitTime);
                // Every computed ailment is added, but resistance is updated only once per series
                // per unit. For computed ailments A and B of series X and C of series Y,
                // UpdateRegist runs for A and C; seriesMap is cleared for each unit.
                if (!seriesMap.ContainsKey(ailment.Series)) {
                    RegistAilment.UpdateRegist(currentWaitTime, unit, ailment);
                    seriesMap.Add(ailment.Series, ailment);
                }
            }
        }

        foreach (var unit in units) {
            // Third pass: resistance entries that have expired at currentWaitTime are removed.
            int removedCount = unit.RegistAilmentList.RemoveAll(x => x.IsOver(currentWaitTime));
            if (removedCount > 0) {
                unit.RegisterSnapshot(snapshot);
            }
        }
    }

    public void ChangeUnitOwner(BattlePlayer player, BattlePlayer otherPlayer)
    {
        foreach (var unit in Units) {
            // Each reassigned unit is published individually, in UnitMap enumeration order.
            if (unit.OwnerPlayer == player) {
                unit.ChangeOwner(otherPlayer);
                onChangeUnitOwnerPublisher.OnNext(unit);
            }
        }
    }

    public IObservable<BattleUnit> OnChangeUnitOwner()
    {
        // AsObservable hides the Subject, so subscribers cannot push values.
        return onChangeUnitOwnerPublisher.AsObservable();
    }

    public List<object> GetHeroPartyHash()
    {
        var result = new List<object>();
        List<BattleUnit> units = HeroParty.Units;
        // index is the position in HeroParty.Units with dummies counted, so a dummy at position 1
        // gives entries with indices 0 and 2.
        for (int i = 0; i < units.Count; i++) {
            BattleUnit unit = units[i];
            if (unit.IsDummy) {
                continue;
            }

            var hash = new Dictionary<string, object>();
            hash["index"] = i;
            hash["master_id"] = unit.MasterId;
            hash["level"] = unit.Level;
            hash["awake"] = unit.AwakeCount;
            hash["hp"] = unit.CurrentHp;
            hash["max_hp"] = unit.CurrentMaxHp;
            // Attack values are truncated to int; the _b keys hold base values next to the current
            // ones.
            hash["attack"] = (int)unit.CurrentAttack;
            hash["attack_b"] = (int)unit.BaseAttack;
            hash["df_rate"] = unit.CurrentDefenseRate;
            hash["df_rate_b"] = unit.BaseDefenseRate;
            hash["speed"] = unit.CurrentSpeed;
            hash["speed_b"] = unit.Speed;
            result.Add(hash);
        }

        return result;
    }
}
