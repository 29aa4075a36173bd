/*
 * Drives target selection for the local player. Prepare builds a BattleTarget model, creates one
 * marker per PlayerTargetMap entry under the root object, and subscribes to tap and long-tap on
 * characters. While enabled, taps on enemy-side units are forwarded to the server with the local
 * player's index. Incoming changes arrive through OnChangeTargetRpc. Lock and Unlock gate tap
 * handling and the unit and status popup input. Teardown drops the model and destroys the markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using System;
using UniLinq;

public class BattleTargetManager : BattleMonoBehaviour {
  /// <summary>
  /// Keyed by player index; filled by CreateTargetMarkerList and emptied by Teardown.
  /// </summary>
  private readonly Dictionary<int, MarkerModel> targetMarkerMap = new Dictionary<int, MarkerModel>();

  [SerializeField]
  private BattleTarget target;

  private bool isTapped = false;
  private float tapTime = 0;

  public GameObject TargetRootObject { get { return this.targetRootObject; } }

  public BattleTarget TargetModel { get { return this.target; } }

  private UnityEngine.Object targetMarkerPrefab;

  CompositeDisposable eventResource;

  [SerializeField]
  private GameObject targetRootObject;

  /// <summary>
  /// Falls back to this component's own GameObject when no root is assigned, so markers always have
  /// a parent.
  /// </summary>
  void Awake() {
    if (this.targetRootObject == null) {
      this.targetRootObject = this.gameObject;
    }
  }

  /// <summary>
  /// Both tap subscriptions check this gate; it stays false until Unlock or ShowMarker runs.
  /// </summary>
  bool isEnabled = false;

  public void Prepare() {
    this.target = new BattleTarget(this.Battle);

    this.eventResource = new CompositeDisposable();
    this.CreateTargetMarkerList();

    // AddTo binds these subscriptions to this component's lifetime, not to eventResource.
    this.UILayer.FieldTapListener.OnTapCharacter()
      .Where(actor => this.isEnabled && actor.Unit.IsEnemySide)
      .Subscribe(actor => this.ChangeTarget(actor, false))
      .AddTo(this);

    this.UILayer.FieldTapListener.OnLongTapCharacter()
      .Where(actor => this.isEnabled && actor.Unit.IsEnemySide)
      .Subscribe(actor => this.ChangeTarget(actor, true))
      .AddTo(this);
  }

  public void Teardown() {
    this.target = null;
    this.eventResource.Dispose();
    this.eventResource = null;

    foreach (var targetMarker in this.targetMarkerMap.Values) {
      Destroy(targetMarker.gameObject);
    }
    this.targetMarkerMap.Clear();
  }

  public void OnChangeTargetRpc(int playerId, UnitActor targetUnit) {
    this.target.ChangeTarget(playerId, targetUnit);
  }

  public UnitActor GetPlayerTargetUnit(int playerId) {
    return this.target.GetTargetUnit(playerId);
  }

  public void Refresh() {
    this.target.Refresh();
  }

  /// <summary>
  /// Refreshes before showing the markers and unlocks last, so taps are only accepted after the
  /// markers become visible.
  /// </summary>
  public void ShowMarker() {
    this.target.Refresh();
    this.targetMarkerMap.Values.ForEach(targetMarker => targetMarker.SetVisible(true));
    this.Unlock();
  }

  public void HideMarker() {
    // Locks before refreshing and hiding, so no tap is handled during the change.
    this.Lock();
    this.target.Refresh();
    this.targetMarkerMap.Values.ForEach(targetMarker => targetMarker.SetVisible(false));
  }

  public void Lock() {
    this.isEnabled = false;

    this.UnitManager.Lock();
    this.StatusPopupManager.Lock();
  }

  public void Unlock() {
    this.isEnabled = true;

    this.UnitManager.UnLock();
    this.StatusPopupManager.Unlock();
  }

  private void CreateTargetMarkerList() {
    var targetMarkerObject = Resources.Load<GameObject>("Battle/Prefabs/UI/targetMarker");

    // Each marker copies the root's layer recursively and sits at the root's local origin. A
    // repeated PlayerIndex makes Add throw.
    foreach (var targetModel in this.target.PlayerTargetMap.Values) {
      var markerObject = GameObject.Instantiate(targetMarkerObject);
      var markerTransform = markerObject.transform;

      markerTransform.SetParent(this.targetRootObject.transform, false);
      markerTransform.ChangeLayerForceRecursively(this.targetRootObject.layer);
      markerTransform.localPosition = Vector3.zero;
      markerTransform.localRotation = Quaternion.identity;

      var marker = markerObject.GetComponent<MarkerModel>();
      marker.Prepare(this.target, targetModel);

      this.targetMarkerMap.Add(targetModel.PlayerIndex, marker);
    }
  }

  private void ChangeTarget(UnitActor actor, bool isLock) {
    // The server receives the local player's index, not the index of the tapped unit's owner.
    int playerIndex = this.Battle.LocalPlayer.playerIndex;
    this.Server.ChangeTarget(playerIndex, actor);
  }

  private void OnDestroy() {
    if (this.eventResource != null) {
      this.eventResource.Dispose();
    }
  }
}
