/*
 * Captures a partial copy of battle state (turns, spheres, combo and measurement snapshots, and
 * per-unit sync parameters) and sends it through Photon as a custom type. Each setter stores its
 * section and sets a bit in a dirty mask. Serialize writes the mask and then only the flagged
 * sections, and Deserialize reads them back in the same order. Apply hands the result to each
 * battle store.
 */
using Photon;
using System.Collections.Generic;
using System.Linq;

public class BattleSnapshot : ICustomType {
  [System.Flags]
  public enum DirtyFlag {
    Unit = 1 << 1,
    Turn = 1 << 2,
    Sphere = 1 << 3,
    Combo = 1 << 4,
    Measurement = 1 << 5
  }

  /// <summary>
  /// Starts at 0, so a fresh snapshot serializes as the mask alone.
  /// </summary>
  private DirtyFlag dirty = 0;

  private List<Turn> turnList;
  public List<Turn> TurnList { get { return this.turnList; } }

  private List<Sphere> sphereList;
  public List<Sphere> SphereList { get { return this.sphereList; } }

  public ComboStore.Snapshot ComboStore { get; private set; }

  public Dictionary<int, BattleUnit.SyncParameter> UnitSnapshotMap { get; private set; }

  public MeasurementStore.Snapshot Measurement;

  /// <summary>
  /// True when any bit of flag is set, so for a combined flag such as Turn | Sphere one set bit is
  /// enough.
  /// </summary>
  public bool HasKey(DirtyFlag flag) {
    return !((dirty & flag) == 0);
  }

  private void SetDirty(DirtyFlag flag) {
    dirty |= flag;
  }

  public bool HasSphere { get { return this.HasKey(DirtyFlag.Sphere); } }

  /// <summary>
  /// Stores clones, so later changes to the live Turn objects do not alter the snapshot.
  /// </summary>
  public List<Turn> SetTurnList(ICollection<Turn> turnList) {
    this.turnList = turnList.Select(turn => turn.Clone()).ToList();
    SetDirty(DirtyFlag.Turn);
    return this.turnList;
  }

  /// <summary>
  /// Sets a new empty list, marks the sphere section and returns that list.
  /// </summary>
  public List<Sphere> CreateSphereList(IEnumerable<Sphere> sphereList) {
    this.sphereList = new List<Sphere>();
    this.SetDirty(DirtyFlag.Sphere);
    return this.sphereList;
  }

  public List<Sphere> UpdateSphereList(IEnumerable<Sphere> sphereList) {
    this.sphereList = sphereList.Select(sphere => sphere.Clone()).ToList();
    this.SetDirty(DirtyFlag.Sphere);
    return this.sphereList;
  }

  public void SetComboStoreSnapshot(ComboStore.Snapshot snapshot) {
    this.ComboStore = snapshot;
    this.SetDirty(DirtyFlag.Combo);
  }

  public void SetMeasurementSnapshot(MeasurementStore.Snapshot snapshot) {
    this.Measurement = snapshot;
    this.SetDirty(DirtyFlag.Measurement);
  }

  public BattleUnit.SyncParameter GetUnitSnapshot(BattleUnit targetUnit) {
    return GetUnitSnapshot(targetUnit, true);
  }
  /// <summary>
  /// With createIfNull false this acts as a lookup: it returns null when the map or the unit's
  /// UniqueId entry is missing, and otherwise falls through to the existing entry. Otherwise a
  /// missing entry is built by the unit's PrepareSnapshot, stored, and marks the unit section.
  /// Repeat calls return the same object.
  /// </summary>
  public BattleUnit.SyncParameter GetUnitSnapshot(BattleUnit targetUnit, bool createIfNull) {
    if (!createIfNull) {
      if (this.UnitSnapshotMap == null) {
        return null;
      }
      if (!this.UnitSnapshotMap.ContainsKey(targetUnit.UniqueId)) {
        return null;
      }
    }

    if (UnitSnapshotMap == null) {
      UnitSnapshotMap = new Dictionary<int, BattleUnit.SyncParameter>();
    }

    int key = targetUnit.UniqueId;
    if (!UnitSnapshotMap.ContainsKey(key)) {
      BattleUnit.SyncParameter stat = targetUnit.PrepareSnapshot();
      UnitSnapshotMap.Add(key, stat);
      SetDirty(DirtyFlag.Unit);
    }

    return UnitSnapshotMap[key];
  }

  /// <summary>
  /// isNotify goes only to the unit store; turns are applied through the TurnManager singleton
  /// rather than the given battle.
  /// </summary>
  public void Apply(Battle battle, bool isNotify = false) {
    battle.UnitStore.ApplySnapshot(this, isNotify);
    TurnManager.Instance.ApplyTurnSnapshot(this);
    battle.SphereStore.ApplySnapshot(this);
    battle.ComboStore.ApplySnapshot(this);
    battle.MeasurementStore.ApplySnapshot(this);
  }

  /// <summary>
  /// The mask goes first so the reader knows which sections follow. For example Turn | Unit (4 | 2
  /// = 6) writes the int 6, the turn list and the unit map, and nothing else.
  /// </summary>
  virtual public void Serialize(CustomTypeBuffer buffer) {
    buffer.WriteInt((int)this.dirty);

    this.SerializeTurnList(this.dirty, buffer);
    this.SerializeSphereList(this.dirty, buffer);
    this.SerializeComboStore(this.dirty, buffer);
    this.SerializeMeasurement(this.dirty, buffer);
    this.SerializeUnitMap(this.dirty, buffer);
  }
  
  /// <summary>
  /// Must read sections in the order Serialize wrote them, because the buffer holds no markers
  /// beyond the mask. Unflagged sections keep their current values.
  /// </summary>
  virtual public void Deserialize(CustomTypeBuffer buffer) {
    this.dirty = (DirtyFlag)buffer.ReadInt();

    this.DeserializeTurnList(dirty, buffer);
    this.DeserializeSphereList(this.dirty, buffer);
    this.DeserializeComboStore(this.dirty, buffer);
    this.DeserializeMeasurement(this.dirty, buffer);
    this.DeserializeUnitMap(this.dirty, buffer);
  }

  private void SerializeTurnList(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Turn)) {
      return;
    }

    buffer.WriteCustomTypeList(this.turnList);
  }

  private void DeserializeTurnList(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Turn)) {
      return;
    }

    this.turnList = buffer.ReadCustomTypeList<Turn>();
  }

  private void SerializeSphereList(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Sphere)) {
      return;
    }

    buffer.WriteCustomTypeList(this.sphereList);
  }

  private void DeserializeSphereList(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Sphere)) {
      return;
    }

    this.sphereList = buffer.ReadCustomTypeList<Sphere>();
  }

  private void SerializeComboStore(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Combo)) {
      return;
    }

    buffer.WriteCustomType(this.ComboStore);
  }

  private void DeserializeComboStore(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Combo)) {
      return;
    }

    this.ComboStore = buffer.ReadCustomType<ComboStore.Snapshot>();
  }

  private void SerializeMeasurement(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Measurement)) {
      return;
    }

    buffer.WriteCustomType(this.Measurement);
  }

  private void DeserializeMeasurement(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Measurement)) {
      return;
    }

    this.Measurement = buffer.ReadCustomType<MeasurementStore.Snapshot>();
  }

  /// <summary>
  /// Only the count and the values are written, not the dictionary keys.
  /// </summary>
  private void SerializeUnitMap(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Unit)) {
      return;
    }

    buffer.WriteInt(this.UnitSnapshotMap.Count);
    foreach (var stat in this.UnitSnapshotMap.Values) {
      buffer.WriteCustomType(stat);
    }
  }

  /// <summary>
  /// Entries are keyed by their Id field, and a repeated Id makes Dictionary.Add throw.
  /// </summary>
  private void DeserializeUnitMap(DirtyFlag dirty, CustomTypeBuffer buffer) {
    if (!dirty.HasFlag(DirtyFlag.Unit)) {
      return;
    }

    int count = buffer.ReadInt();
    this.UnitSnapshotMap = new Dictionary<int, BattleUnit.SyncParameter>(count);

    for (int i = 0; i < count; i++) {
      var stat = buffer.ReadCustomType<BattleUnit.SyncParameter>();
      this.UnitSnapshotMap.Add(stat.Id, stat);
    }
  }
}
