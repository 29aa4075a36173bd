/*
 * Holds the battle's turn order as a list that RecalculateWaitTime keeps sorted, with helpers to
 * look up turns by id, consume the front of the list and drop turns of dead units. Lookups are
 * linear scans by Turn.Id. SerializePrefs and DeserializePrefs save and restore the list together
 * with LastWaitTime, and a restore marks the store as resumed.
 */
using System.Collections.Generic;

public class TurnStore : BattleStoreBase
{
    public TurnStore(Battle battle) : base(battle)
    {
        TurnList = new List<Turn>(128);
        // Room property shared through the battle's dispatcher, starting at 0.
        SyncTurnId = battle.RoomPropertyDispatcher.Register<int>(BattleRoomProperty.SyncTurnId, 0);
        LastWaitTime = 0;
        IsResume = false;
    }

    public List<Turn> TurnList { get; private set; }

    public RoomCustomProperty<int> SyncTurnId { get; private set; }

    public int LastWaitTime { get; set; }

    public bool IsResume { get; set; }

    /// <summary>
    /// Consumes the list up to and including the given turn. For ids [5, 7, 9] and turnId 7, index
    /// 1 removes two entries, leaving [9], and returns turn 7; an unknown id returns null and
    /// removes nothing.
    /// </summary>
    public Turn RemoveWhileTurns(int turnId)
    {
        int index = FindTurnIndex(turnId);
        if (index < 0) {
            return null;
        }

        Turn turn = TurnList[index];
        TurnList.RemoveRange(0, index + 1);
        return turn;
    }

    public void RemovePreviousTurns(int turnId)
    {
        int index = FindTurnIndex(turnId);
        // Index 0 means nothing precedes the turn, and -1 means it is absent; both leave the list
        // unchanged.
        if (index > 0) {
            TurnList.RemoveRange(0, index);
        }
    }

    public void CleanupTurns()
    {
        // Only unit turns are dropped, and only when their source unit's HP is 0 or below; other
        // turn types stay.
        TurnList.RemoveAll(turn => {
            if (turn.IsUnitTurn) {
                BattleUnit unit = Battle.GetCharacterUnit(turn.SourceUnitId);
                if (unit.CurrentHp <= 0) {
                    return true;
                }
            }

            return false;
        });
    }

    public int FindTurnIndex(int turnId)
    {
        return TurnList.FindIndex(t => t.Id == turnId);
    }

    public Turn FindTurn(int turnId)
    {
        return TurnList.Find(t => t.Id == turnId);
    }

    public Turn FindNextTurn(Turn turn)
    {
        return FindNextTurn(turn.Id);
    }

    public Turn FindNextTurn(int turnId)
    {
        int index = FindTurnIndex(turnId);
        if (index < 0) {
            return null;
        }

        int nextIndex = index + 1;
        if (nextIndex >= TurnList.Count) {
            return null;
        }

        return TurnList[nextIndex];
    }

    public Turn FindChainableTurn(int turnId)
    {
        int index = FindTurnIndex(turnId);
        if (index < 0) {
            return null;
        }

        Turn turn = TurnList[index];
        // A chain needs the given turn and the one right after it to both be Hero turns.
        if (turn.Type != TurnType.Hero) {
            return null;
        }

        int nextIndex = index + 1;
        if (nextIndex >= TurnList.Count) {
            return null;
        }

        Turn nextTurn = TurnList[nextIndex];
        if (nextTurn == null || nextTurn.Type != turn.Type) {
            return null;
        }

        return nextTurn;
    }

    public Turn FindUnitTurn(int unitId)
    {
        for (int i = 0; i < TurnList.Count; i++) {
            Turn turn = TurnList[i];
            // Turns that already have a result are skipped, so this finds the unit's first pending
            // turn.
            if (turn.HasResult) {
                continue;
            }

            if (turn.SourceUnitId != unitId) {
                continue;
            }

            return turn;
        }

        return null;
    }

    public bool RecalculateWaitTime(bool isForce = false)
    {
        bool isChanged = false;
        foreach (var unit in Battle.UnitStore.LiveUnits) {
            Turn turn = FindUnitTurn(unit.UniqueId);
            if (turn == null) {
                Turn newTurn = Turn.GenerateUnitTurn(unit);
                TurnList.Add(newTurn);
                isChanged = true;
            } else if (turn.WaitTime != unit.WaitTime) {
                turn.WaitTime = unit.WaitTime;
                isChanged = true;
            }
        }

        // Sorts only on a change or when forced; the return value reports changes alone, so a
        // forced sort with no changes returns false.
        if (isChanged || isForce) {
            TurnList.Sort();
        }

        return isChanged;
    }

    public void RegisterSnapshot(BattleSnapshot snap)
    {
        snap.SetTurnList(TurnList);
    }

    public void SerializePrefs(Photon.CustomTypeBuffer buffer)
    {
        buffer.WriteCustomTypeList<Turn>(TurnList);
        buffer.WriteInt(LastWaitTime);
    }

    public void DeserializePrefs(Photon.CustomTypeBuffer buffer)
    {
        // Reads in the order SerializePrefs writes: the turn list, then LastWaitTime.
        TurnList = buffer.ReadCustomTypeList<Turn>(TurnList);
        LastWaitTime = buffer.ReadInt();
        IsResume = true;
    }
}
