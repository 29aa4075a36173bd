/*
 * Holds the lobby state of a multiplayer room: its parameters, the ordered list of player ids, the
 * units each player can pick from and the local player's selected units. The state is read from
 * the UserService singleton and Photon custom properties. The constructor seeds the order list
 * with the local id when hosting, loads the local player's party units, takes the first
 * MaxUnitCount units of the current party as the selection, and fills MultiUnits with
 * placeholders. Local selection changes go out through the player's "SelectedUnitIds" property.
 * AddPlayer and RemovePlayer rewrite the room's "PlayerIds" and a flat "SelectedUnitIds" array, in
 * which each player owns a slice of MaxUnitCount slots by order position. Teardown clears the
 * collections and disposes both subjects.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;
using ExitGames.Client.Photon;

public class RoomModel
{
    /// <summary>
    /// SetLocalParty raises this after rebuilding the selection; Teardown disposes it and sets it
    /// to null.
    /// </summary>
    private Subject<UniRx.Unit> onLocalPartyChangeSubject;

    public static readonly string BLANK = string.Empty;
    public static readonly string DUMMY_UNIT_ID = string.Empty;
    public static readonly string[] BLANK_SELECTED_UNIT_IDS = new string[0];
    /// <summary>
    /// Total unit slots shared by the whole room, which MaxUnitCount divides among the players.
    /// </summary>
    public static readonly int MAX_MEMBER = 6;

    public RoomParameter Parameter { get; set; }

    // BattlePartyModelと機能が被ってるが、BattlePartyModelの実装に
    // 引きずられたくないので、しばらくはこれで。
    public List<Unit> MultiUnits { get; private set; }
    public List<Unit> SelectedUnits { get; private set; }
    public List<string> PlayerOrderList { get; set; }

    /// <summary>
    /// Keyed by user id, then unit id; only the local user's entry is created here, and
    /// GetUnitOwner skips user ids that have no entry.
    /// </summary>
    public Dictionary<string, Dictionary<string, Unit>> PlayerUnitsMap { get; set; }
    public Dictionary<string, Unit> AllUnitMap { get; set; }
    public Dictionary<string, Degree> PlayerDegreeMap { get; set; } // ユーザーのレベル

    public bool IsLocalUserJoined { get; set; }

    public RoomState RoomState { get; set;  }

    public int PartyId { get; set; }

    public Dictionary<int, Party> PartyMap { get; private set; }


    /// <summary>
    /// Throws KeyNotFoundException when PartyId has no entry in PartyMap.
    /// </summary>
    public Party CurrentParty { get { return PartyMap[PartyId]; } }

    public Subject<UniRx.Unit> OnMultiUnitsChangeNotifer { get; private set; }

    public IObservable<UniRx.Unit> OnMultiUnitsChangeAsObservable()
    {
        return OnMultiUnitsChangeNotifer.AsObservable();
    }

    public IObservable<UniRx.Unit> OnLocalPartyChangeAsObservable()
    {
        return onLocalPartyChangeSubject.AsObservable();
    }

    public bool IsHost { get { return Parameter.IsHost; } }

    public bool Is2PlayerMode { get { return Parameter.PlayerCount == RoomParameter.RoomPlayerCount.Two; } }

    public RoomParameter.RoomPlayerCount RoomPlayerCount { get { return Parameter.PlayerCount; } }

    public List<string> MultiUnitIds
    {
        get { return MultiUnits.Select(unit => unit.Id).ToList(); }
    }

    public string[] SelectedUnitIds { get; private set; }

    /// <summary>
    /// Integer division, so when the player count enum converts to 2 each player gets 6 / 2 = 3
    /// slots, and at 4 it would get 1.
    /// </summary>
    public int MaxUnitCount { get { return MAX_MEMBER / (int) Parameter.PlayerCount; } }

    /// <summary>
    /// Returns -1 while the local id is missing from PlayerOrderList; the constructor adds it only
    /// for the host.
    /// </summary>
    public int LocalOrderIndex
    {
        get
        {
            string userId = SingletonMonoBehaviour<UserService>.Instance.Player.Id;
            return FindPlayerOrderIndex(userId);
        }
    }

    public PhotonPlayer LocalPhotonPlayer { get { return PhotonNetwork.player; } }

    public int QuestId { get { return Parameter.QuestId; } }

    public API.QuestMasterDataResponse Quest
    {
        get
        {
            return SingletonMonoBehaviour<UserService>.Instance.QuestMap[Parameter.QuestId];
        }
    }

    public Stage Stage
    {
        get
        {
            return SingletonMonoBehaviour<UserService>.Instance.StageMap[Quest.StageId];
        }
    }

    public string StageNameWithDifficulty
    {
        get
        {
            // The quest's difficulty id is cast straight to the Stage.Difficulty enum.
            Stage.Difficulty difficultyType = (Stage.Difficulty)Quest.DifficultTypeId;
            string difficultyText = Stage.DifficultyText(difficultyType);
            return string.Format("{0} ({1})", Stage.Master.Name, difficultyText);
        }
    }
           
    /// <summary>
    /// Throws when PlayerOrderList is empty, for example on a guest before any id is added, or
    /// after Teardown.
    /// </summary>
    public string HostUserId { get { return PlayerOrderList[0];  } }

    public string LocalUserId { get; private set; }


    public enum PlayerOrderType
    {
        Player1,
        Player2,
        Player3,
    }

    public PhotonPlayer LocalPlayer { get { return PhotonNetwork.player; } }

    public bool IsReady
    {
        get
        {
            var customProperties = PhotonNetwork.player.customProperties;
            // A missing key or a null table counts as not ready; the stored value is cast to bool,
            // so a non-bool value throws InvalidCastException.
            return customProperties != null && customProperties.ContainsKey("IsReady") && (bool)customProperties["IsReady"];
        }
    }

    public bool AllGuestReady
    {
        get
        {
            // Guests always get false, whatever the other players' state.
            if (!IsHost)
            {
                return false;
            }

            // All over an empty otherPlayers is true, so a host alone in the room reports every
            // guest as ready.
            return PhotonNetwork.otherPlayers.All(player => 
                player.customProperties != null && player.customProperties.ContainsKey("IsReady") && (bool)player.customProperties["IsReady"]);
        }
    }

    public bool AllPlayerJoined
    {
        get{ return PhotonNetwork.playerList.Length >= (int)RoomPlayerCount; }
    }

    public bool HasPlayerLeaderUnitAll
    {
        get
        {
            // True only when every connected player has published at least one selected unit id;
            // an empty player list also yields true.
            return PhotonNetwork.playerList.All(player =>
            {
                var customProperties = player.customProperties;
                bool hasValue = false;

                if (customProperties != null && customProperties.ContainsKey("SelectedUnitIds"))
                {
                    string[] unitIds = (string[])customProperties["SelectedUnitIds"];
                    hasValue = unitIds.Length >= 1;
                }

                return hasValue;
             });
        }
    }

    public class Player
    {
        public string Id { get; private set; }
        public int OrderIndex { get; private set; }
    }

    public RoomModel(RoomParameter parameter)
    {
        Parameter = parameter;

        LocalUserId = SingletonMonoBehaviour<UserService>.Instance.Player.Id;
        PartyId = SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
        PartyMap = SingletonMonoBehaviour<UserService>.Instance.PartyMap;

        IsLocalUserJoined = false;

        // Only reserves capacity; the list starts empty.
        PlayerOrderList = new List<string>(RoomParameter.MAX_PLAYER_COUNT);

        // A guest starts with an empty order list.
        if (IsHost)
        {
            PlayerOrderList.Add(LocalUserId);
        }
            
        PlayerUnitsMap = new Dictionary<string, Dictionary<string, Unit>>();

        // Must exist before UpdatePlayerUnits runs, since that method indexes this entry directly.
        PlayerUnitsMap.Add(LocalUserId, new Dictionary<string, Unit>());
        AllUnitMap = new Dictionary<string, Unit>();

        PlayerDegreeMap = new Dictionary<string, Degree>();

        UpdatePlayerUnits(SingletonMonoBehaviour<UserService>.Instance);

        // Parameter must already be set, because MaxUnitCount reads the player count from it.
        SelectedUnits = PartyMap[PartyId].AssignedUnits.Take(MaxUnitCount).ToList();
        SelectedUnitIds = SelectedUnits.Select(_unit => _unit.Id).ToArray();

        MultiUnits = new List<Unit>();
        // Every slot holds the same shared placeholder instance.
        for (int i = 0; i < RoomParameter.MAX_UNIT_COUNT; i++)
        {
            MultiUnits.Add(DummyUnit.SharedUnit);
        }

        OnMultiUnitsChangeNotifer = new Subject<UniRx.Unit>();
        onLocalPartyChangeSubject = new Subject<UniRx.Unit>();
    }

    public void UpdatePlayerUnits(UserService userService)
    {
        PartyMap = userService.PartyMap;
        // Units assigned to several parties are kept once because of Distinct.
        var unitIdSet = PartyMap.SelectMany(kvp => kvp.Value.AssignedUnits).Select(unit => unit.Id).Distinct();
        var unitMap = PlayerUnitsMap[LocalUserId];

        foreach (string unitId in unitIdSet)
        {
            // Units are looked up in the singleton's UnitMap; an id missing there throws
            // KeyNotFoundException.
            var unit = SingletonMonoBehaviour<UserService>.Instance.UnitMap[unitId];
            // Indexer assignment overwrites existing entries, so repeated calls don't fail on
            // duplicate keys; units no longer in any party stay in both maps.
            unitMap[unitId] = unit;
            AllUnitMap[unitId] = unit;
        }
    }

    public void Teardown()
    {
        MultiUnits.Clear();
        SelectedUnits.Clear();
        PlayerUnitsMap.Clear();
        AllUnitMap.Clear();
        PlayerOrderList.Clear();
        PlayerDegreeMap.Clear();

        OnMultiUnitsChangeNotifer.Dispose();

        if (onLocalPartyChangeSubject != null)
        {
            onLocalPartyChangeSubject.Dispose();
            onLocalPartyChangeSubject = null;
        }
    }

    /// <summary>
    /// The Photon player name is used as the user id; a name already in the list keeps its
    /// position.
    /// </summary>
    public void AddPlayer(PhotonPlayer player)
    {
        string userId = player.name;
        if (!PlayerOrderList.Contains(userId))
        {
            PlayerOrderList.Add(userId);
        }

        var playerIds = PlayerOrderList.ToArray();
        // Must run after the id is added, because the slice written is chosen by the player's
        // position in the order list.
        var selectedUnitIds = AddMultiSelectedUnits(player);

        CustomHash customHashTable = new CustomHash{
            {"PlayerIds", playerIds},
            {"SelectedUnitIds", selectedUnitIds},
        };

        PhotonPropertyUtil.SetRoomCustomProperties(customHashTable, true);
    }

    /// <summary>
    /// Writes into the array read from the room properties. For example, with MaxUnitCount 3, the
    /// player at index 1 with ["a","b"] sets indexes 3 and 4 to "a" and "b" and index 5 to empty. A
    /// player missing from the order returns the array unchanged.
    /// </summary>
    private string[] AddMultiSelectedUnits(PhotonPlayer photonPlayer)
    {
        var allSelectedUnitIds = (string[])PhotonPropertyUtil.RoomCustomProperties["SelectedUnitIds"];
        var userId = photonPlayer.name;

        int playerIndex = FindPlayerOrderIndex(userId);
        if (playerIndex < 0) { return allSelectedUnitIds; }
        
        // A player without the property gets an all-empty slice.
        var selectedUnitIds = photonPlayer.customProperties.GetValue<string[]>("SelectedUnitIds", BLANK_SELECTED_UNIT_IDS);

        int maxUnitCount = MaxUnitCount;
        int startIndex = playerIndex * maxUnitCount;
        for (int i = 0; i < maxUnitCount; i++)
        {
            var index = startIndex + i;
            if (i < selectedUnitIds.Length)
            {
                allSelectedUnitIds[index] = selectedUnitIds[i];
            }
            else 
            {
                allSelectedUnitIds[index] = string.Empty;
            }
        }

        return allSelectedUnitIds;
    }

    /// <summary>
    /// Removing an id shifts every later player up one position, so all slices are rebuilt instead
    /// of clearing only the leaver's.
    /// </summary>
    public void RemovePlayer(PhotonPlayer photonPlayer)
    {
        var userId = photonPlayer.name;
        PlayerOrderList.Remove(userId);
        var playerIds = PlayerOrderList.ToArray();
        var selectedUnitIds = CleanupMultiSelectedUnits();

        CustomHash customHashTable = new CustomHash{
            {"PlayerIds", playerIds},
            {"SelectedUnitIds", selectedUnitIds},
        };

        PhotonPropertyUtil.SetRoomCustomProperties(customHashTable, true);
    }

    /// <summary>
    /// Rebuilds the flat array in order from each remaining player's own property, then fills the
    /// rest up to MAX_UNIT_COUNT with DUMMY_UNIT_ID. For example, two players with 3 slots each
    /// rewrite indexes 0 to 5, and the later slots become DUMMY_UNIT_ID.
    /// </summary>
    private string[] CleanupMultiSelectedUnits()
    {
        var selectedUnitIds = (string[])PhotonPropertyUtil.RoomCustomProperties["SelectedUnitIds"];

        var index = 0;
        foreach(var userId in PlayerOrderList)
        {   
            PhotonPlayer player = PhotonManager.Instance.FindPhotonPlayer(userId);
            var playerUnitIds = player.customProperties.GetValue<string[]>("SelectedUnitIds", BLANK_SELECTED_UNIT_IDS);

            for(var i = 0; i < MaxUnitCount; i++)
            {
                if(i < playerUnitIds.Length)
                {
                    selectedUnitIds[index] = playerUnitIds[i];
                }
                else
                {
                    selectedUnitIds[index] = DUMMY_UNIT_ID;
                }

                index++;
            }
        }

        for(; index < RoomParameter.MAX_UNIT_COUNT; index++)
        {
            {
                selectedUnitIds[index] = DUMMY_UNIT_ID;
            }
        }

        return selectedUnitIds;
    }

    /// <summary>
    /// An already selected id, or adding past MaxUnitCount, is ignored without notice; otherwise
    /// the ids are rebuilt and published on the local player's properties.
    /// </summary>
    public void AddUnit(Unit unit)
    {
        if (SelectedUnitIds.Contains(unit.Id))
        {
            return;
        }

        if (SelectedUnitIds.Length >= MaxUnitCount)
        {
            return;
        }

        SelectedUnits.Add(unit);
        SelectedUnitIds = SelectedUnits.Select(_unit => _unit.Id).ToArray();

        PhotonPropertyUtil.SetPlayerCustomProperty("SelectedUnitIds", SelectedUnitIds, true);
    }

    /// <summary>
    /// Ids not in the selection are ignored; after removal the shorter id array is published the
    /// same way as in AddUnit.
    /// </summary>
    public void RemoveUnit(Unit unit)
    {
        if (!SelectedUnitIds.Contains(unit.Id))
        {
            return;
        }

        SelectedUnits.Remove(unit);
        SelectedUnitIds = SelectedUnits.Select(_unit => _unit.Id).ToArray();

        PhotonPropertyUtil.SetPlayerCustomProperty("SelectedUnitIds", SelectedUnitIds, true);
    }

    /// <summary>
    /// Unlike AddUnit and RemoveUnit, this does not publish the empty selection to Photon.
    /// </summary>
    public void ClearUnits()
    {
        SelectedUnits.Clear();
        SelectedUnitIds = new string[0];
    }

    public int FindPlayerOrderIndex(string userId)
    {
        return PlayerOrderList.IndexOf(userId);
    }

    /// <summary>
    /// The same id is a no-op that raises no event. Otherwise the selection is reset to the new
    /// party's first MaxUnitCount units, dropping manual changes, and it is not published to Photon
    /// here.
    /// </summary>
    public void SetLocalParty(int partyId)
    {
        if (PartyId == partyId)
        {
            return;
        }

        PartyId = partyId;

        SelectedUnits = PartyMap[PartyId].AssignedUnits.Take(MaxUnitCount).ToList();
        SelectedUnitIds = SelectedUnits.Select(_unit => _unit.Id).ToArray();

        onLocalPartyChangeSubject.OnNext(UniRx.Unit.Default);
    }


    /// <summary>
    /// UserIds leaves out blank ids; UnitIds has one entry per MultiUnits slot, placeholders
    /// included.
    /// </summary>
    public API.MultiQuestStartRequest CreateMultiQuestStartRequest()
    {
        return new API.MultiQuestStartRequest
        {
            RoomId = Parameter.RoomId,
            QuestId = Parameter.QuestId,
            UserCount = (int)Parameter.PlayerCount,
            UserIds = PlayerOrderList.Where(userId => !userId.IsBlank()).Select(userId => (object)userId).ToList(),
            UnitIds = MultiUnitIds.Select(userId => (object)userId).ToList()
        };
    }

    public bool IsHostPlayer(PhotonPlayer photonPlayer)
    {
        return photonPlayer.name == HostUserId;
    }

    public PhotonPlayer FindPhotonPlayer(string userId)
    {
        return PhotonNetwork.playerList.FirstOrDefault(player => player.name == userId);
    }

    /// <summary>
    /// Checks players in order position and picks the first whose unit map has the id. Returns null
    /// when no player owns the unit or when the owner is not in PhotonNetwork.playerList.
    /// </summary>
    public PhotonPlayer GetUnitOwner(string unitId)
    {
        string targetUserId = null;

        foreach (string userId in PlayerOrderList)
        {
            if (!PlayerUnitsMap.ContainsKey(userId))
            {
                continue;
            }
                
            var unitsMap = PlayerUnitsMap[userId];

            if (!unitsMap.ContainsKey(unitId))
            {
                continue;
            }

            targetUserId = userId;
            break;
        }

        if (string.IsNullOrEmpty(targetUserId))
        {
            return null;
        }

        return FindPhotonPlayer(targetUserId);
    }

    public bool GetUnitOwnerState(string unitId)
    {
        var photonPlayer = GetUnitOwner(unitId);

        if (photonPlayer == null)
        {
            return false;
        }

        // A missing IsReady value reads as false, as does a unit with no owner found.
        return photonPlayer.customProperties.GetValue<bool>("IsReady", false);
    }

    /// <summary>
    /// Only the host acts, and an unknown user id is ignored. SendOutgoingCommands sends the close
    /// request right away instead of waiting for the next service tick.
    /// </summary>
    public void KickPlayer(string userId)
    {
        if (!IsHost)
        {
            return;
        }
            
        PhotonPlayer player = PhotonManager.Instance.FindPhotonPlayer(userId);
        if (player == null)
        {
            return;
        }

        PhotonNetwork.CloseConnection(player);

        PhotonNetwork.SendOutgoingCommands();
    }

    /// <summary>
    /// Returns a two-color gradient for order positions 0 to 2; any other index, including -1 from
    /// an absent player, gets white. A new array is built on each call.
    /// </summary>
    public static Color[] PlayerColorGradients(int playerOrderIndex)
    {
        switch(playerOrderIndex)
        {
        case 0:
            return new Color[]
            {
                new Color(1, 0.5f, 0.5f),
                new Color(1, 0.26f, 0.26f)
            };
        case 1:
            return new Color[]
            {
                new Color(0.7f, 1, 0.41f),
                new Color(0.32f, 1, 0.26f)
            };

        case 2:
            return new Color[]
            {
                new Color(1, 0.73f, 0.15f),
                new Color(1, 0.55f, 0),
            };

        default:
            return new Color[]
            {
                Color.white,
                Color.white,
            };
        }
    }
}
