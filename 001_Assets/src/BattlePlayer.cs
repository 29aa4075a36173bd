/*
 * Represents one battle participant and ties it to its Photon network player. The solo constructor
 * takes identity from the UserService singleton and the multi constructor takes it from a server
 * response. Both then look up the Photon player by userId to set PlayerId and the master and local
 * flags, or mark the player disconnected when none is found. SetUnitOwner assigns the player's
 * units and must run before ChangeUnitOwner, which hands all of them to another player.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayer {
  private Battle battle;
  public string userId;
  public int PlayerId { get; private set; }

  /// <summary>
  /// Solo battles use 0, while multiplayer numbers are one-based, so a playerIndex of 1 gives 2.
  /// </summary>
  public int PlayerNumber => battle.IsSolo ? 0 : playerIndex + 1;

  public List<BattleUnit> unitList;

  public bool isMasterClient;
  public bool isMe;

  public bool IsDisconnected { get; set; }

  public int playerIndex;

  private PhotonPlayer photonPlayer;

  public int RealmId { get; private set; }
  public Guild Guild { get; private set; }

  /// <summary>
  /// Reads the code from the Photon player's custom properties, or returns 0 when no Photon player
  /// was found.
  /// </summary>
  public int SecretCode => this.photonPlayer?.customProperties.GetValue(BattlePlayerProperty.SecretCode, 0)
                           ?? 0;

  // Solo
  public BattlePlayer(Battle battle) {
    var userService = SingletonMonoBehaviour<UserService>.Instance;
    this.battle = battle;
    this.userId = userService.Player.Id;

    this.PlayerId = 0; // 후방 적용.
    this.IsDisconnected = false;
    this.RealmId = userService.Player.RealmId;
    this.Guild = userService.Guild;

    // When the user is in the Photon room this overwrites PlayerId and the flags; otherwise
    // IsDisconnected becomes true. playerIndex stays 0 in solo.
    this.ApplyPhotonPlayer();
  }

  // Multi
  public BattlePlayer(Battle battle, int playerIndex, API.MultiUserResponse response) {
    this.battle = battle;
    this.userId = response.UserId;
    this.PlayerId = 0; // 후방 적용.
    this.playerIndex = playerIndex;
    this.IsDisconnected = false;
    this.RealmId = response.RealmId;

    // Guild stays null when the response carries none.
    if (response.Guild != null) {
      this.Guild = new Guild(response.Guild);
    }

    this.ApplyPhotonPlayer();
  }

  private void InitializeSolo(Battle battle) {
    var userService = SingletonMonoBehaviour<UserService>.Instance;
    this.battle = battle;
    this.userId = userService.Player.Id;

    this.PlayerId = 0; // 후방 적용.
    this.IsDisconnected = false;
    this.RealmId = userService.Player.RealmId;
    this.Guild = userService.Guild;
  }

  /// <summary>
  /// isMe and isMasterClient change only when a Photon player is found; otherwise they keep their
  /// previous values.
  /// </summary>
  private void ApplyPhotonPlayer() {
    var photonPlayer = PhotonManager.Instance.FindPhotonPlayer(this.userId);

    if (photonPlayer != null) {
      this.photonPlayer = photonPlayer;
      this.PlayerId = photonPlayer.ID;
      this.isMasterClient = photonPlayer.isMasterClient;
      this.IsDisconnected = false;

      if (photonPlayer.isLocal) {
        this.isMe = true;
      } else {
        this.isMe = false;
      }
    } else {
      this.IsDisconnected = true;
    }
  }

  public void SetUnitOwner(List<BattleUnit> units) {
    this.unitList = units;

    foreach (var unit in this.unitList) {
      unit.SetOwner(this);
    }
  }

  // 유효성.
  public bool IsValid() {
    // Queries the Photon room again instead of reading IsDisconnected, so the result reflects
    // current room membership.
    var photonPlayer = PhotonManager.Instance.FindPhotonPlayer(this.userId);

    if (photonPlayer == null) {
      return false;
    }

    return true;
  }

  public void Disconnect() {
    this.IsDisconnected = true;
  }

  /// <summary>
  /// Precondition: SetUnitOwner must have set unitList first, otherwise the loop throws.
  /// </summary>
  public void ChangeUnitOwner(BattlePlayer otherPlayer) {
    foreach (var unit in this.unitList) {
      unit.ChangeOwner(otherPlayer);
    }
  }
}
