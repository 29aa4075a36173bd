/*
 * Activates a sphere as a system-turn command identified by sphere id. The coroutine removes the
 * sphere from its player's list, starts the icon's activation animation and refreshes the icon
 * list under an input lock. It then re-raises SP and ailment events for every unit in the
 * snapshot.
 */
using System;
using UnityEngine;
using UniRx;
using Photon;
using System.Linq;
using System.Collections;

public class SphereActivateCommand : TurnActionCommand {
    public int SphereId { get; private set; }

    // コンストラクタ
    public SphereActivateCommand() {
        this.Initialize();
    }

    // コンストラクタ
    public SphereActivateCommand(Sphere sphere, BattleUnit sourceUnit) {
        // Initialize runs first, so the sphere and unit ids set next are not reset.
        this.Initialize();
        this.SphereId = sphere.Id;
        this.SourceUnitId = sourceUnit.UniqueId;
    }

    // 初期化処理をコンストラクタ共通して実行。
    void Initialize() {
        // コマンド情報を初期化
        this.TurnId = TurnID.System;
        this.SphereId = 0;
    }

    // 球発動処理。
    public IObservable<SphereActivateCommand> ExecuteAsync() {
        // Cold: nothing runs until it is subscribed, and subscribers receive this command when the
        // coroutine ends.
        return Observable
            .FromCoroutine(() => this.OnExecuteCoroutine())
            .Select(_ => this);
    }

    // 発動時コルーチン。
    IEnumerator OnExecuteCoroutine() {
        var sphere = this.Battle.SphereStore.SphereList.Find(s => s.Id == this.SphereId);
        // An unknown id ends the coroutine without touching the UI or the input lock.
        if (sphere == null) yield break;

        SphereIconList sphereIconList = null;
        // In multiplayer, each player's icons live in a separate list indexed by the sphere's
        // PlayerIndex.
        if (Battle.IsMulti) {
            sphereIconList = SphereManager.Instance.UILayer.Footer.MultiSphereIconLists[sphere.PlayerIndex];
        } else {
            sphereIconList = SphereManager.Instance.UILayer.Footer.SphereIconList;
        }

        SphereManager.Instance.BeginActivate();
        SphereManager.Instance.SetInputLock(true);

        // リスト上から球データを削除。
        sphereIconList.PlayerSphere.SphereList.Remove(sphere);
        sphereIconList.PlayerSphere.SphereStore.UpdateSphereList();

        // 球アイコンをリストから検索。
        var sphereIcon = sphereIconList.PopSphereIcon(this.SphereId);
        // The coroutine does not wait on the activation call, so the input lock below is released
        // in the same frame.
        if (sphereIcon != null) {
            // 発動アニメーションを再生。
            sphereIcon.ActivateAsync(this);
        }

        // 球アイコンリストの表示を更新。
        sphereIconList.UpdateIconList(sphereIconList.PlayerSphere.SphereList);
        SphereManager.Instance.SetInputLock(false);
        SphereManager.Instance.EndActivate();

        // SP、状態異常の表示を更新。
        if (Snapshot.UnitSnapshotMap != null) {
            foreach (var snap in Snapshot.UnitSnapshotMap.Values) {
                var unit = snap.Unit;
                unit.RaiseSpEvent();
                unit.RaiseUpdateAilmentsEvent();
            }
        }
    }

    public override void Serialize(CustomTypeBuffer buffer) {
        base.Serialize(buffer);

        buffer.WriteInt(this.SphereId);
    }

    public override void Deserialize(CustomTypeBuffer buffer) {
        base.Deserialize(buffer);

        this.SphereId = buffer.ReadInt();
    }
}
