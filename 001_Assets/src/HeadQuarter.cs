/*
 * Runs a networked battle over Photon by turning local battle requests into RPCs and applying the
 * replies to the shared Battle state. Most actions follow one path: a client with a controllable
 * turn sends a Prepare or Execute request to the master client, the master computes a command that
 * carries a BattleSnapshot, and the master broadcasts it to every client, where the snapshot is
 * applied and TurnManager plays the action. Synchronized commands use a per-client message counter
 * and a map of AsyncSubject futures, so every client gets the same master-built command under
 * matching ids. UniRx subjects pass guard results, stamps, wave moves and turn starts to
 * subscribers. Instance is set in Awake, and Prepare must run before any member that reads
 * BattleManager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using Photon;
using UniRx;
using UniLinq;

public class HeadQuarter : Photon.MonoBehaviour {

	// シークエンス
	public enum Command {
		Ready,
		BattleStart,
		NextWave,
		NextTurn,
		PrepareAttack,
		Attack,
		AttackFinish,
		Damage,
		PrepareSkill,
		SKill,
		Guard,
		GuardResult,
		ChangeTargetHero,
		ChangeTargetMonster,
	}

    public enum Phase {
        None,
        PrepareBattle,
        PrepareWave,
        Ready,
    }

    /// <summary>
    /// Created lazily by OnGuardResultAsObservable; until then it is null and NotifyGuardResult
    /// drops results.
    /// </summary>
    private Subject<Dictionary<int, GuardResult>> onGuardResultSubject = null;
    private Subject<StampMessage> onStampMessageSubject = null;

    public static HeadQuarter Instance{ get; set;}

    private int messageId;
    private BattleManager battleManager;
    /// <summary>
    /// Maps a message id to the future that completes when the master's command with that id
    /// arrives; entries are created by whichever comes first, the local request or the RPC.
    /// </summary>
    private Dictionary<int, AsyncSubject<ISynchronizeCommand>> futureCommandMap = new Dictionary<int, AsyncSubject<ISynchronizeCommand>>();
    private Subject<SynchronizeCommandResult> onReceiveAwaitableCommand = new Subject<SynchronizeCommandResult>();
    private Subject<NextTurn> onStartNextTurn = new Subject<NextTurn>();

    public BattleManager BattleManager { get { return battleManager; } }

    public UnitManager UnitManager { get { return battleManager.UnitManager; } }

    public int PlayerCount{ get{ return this.BattleManager.Battle.PlayerCount;} }

    public Battle Battle { get { return this.BattleManager.Battle; } }

    /// <summary>
    /// False until Prepare has stored a BattleManager; BattleManager, UnitManager, PlayerCount and
    /// Battle all dereference it and so need Prepare first.
    /// </summary>
    public bool IsPrepared { get { return this.BattleManager != null; } }

    private void Awake(){
        Instance = this;
    }

    /// <summary>
    /// Binds each type carried in RPC parameters to a fixed number. Every client runs the same
    /// static constructor, so a type and its number must stay paired and numbers must stay unique,
    /// or parameters of that type cannot be read back on the other side.
    /// </summary>
    static HeadQuarter() {
        // ダメージの受け渡しに使われる
        CustomTypeRegisterHelper.RegisterType<DamageFrame> (101);
        CustomTypeRegisterHelper.RegisterType<Damage> (102);
        CustomTypeRegisterHelper.RegisterType<Ailment> (103);

        // 行動シーケンスで使われる
        CustomTypeRegisterHelper.RegisterType<Sphere> (104);
        CustomTypeRegisterHelper.RegisterType<SphereActivateCommand> (105);
        CustomTypeRegisterHelper.RegisterType<Turn> (106);
        CustomTypeRegisterHelper.RegisterType<AttackActionCommand> (107);
        CustomTypeRegisterHelper.RegisterType<SkillActionCommand> (108);
        CustomTypeRegisterHelper.RegisterType<EnemyActionCommand> (109);
        CustomTypeRegisterHelper.RegisterType<WaitActionCommand> (110);
        CustomTypeRegisterHelper.RegisterType<SkipActionCommand> (111);

        CustomTypeRegisterHelper.RegisterType<GuardResultInfo>(112);
        CustomTypeRegisterHelper.RegisterType<GuardDamageListCommand> (113);

        CustomTypeRegisterHelper.RegisterType<BattleSnapshot> (114);

        CustomTypeRegisterHelper.RegisterType<SynchronizeCommandResult> (115);
        CustomTypeRegisterHelper.RegisterType<NextTurn> (116);
    }

    /// <summary>
    /// Pushes to subscribers only if some caller has already asked for the observable; otherwise
    /// the map is discarded.
    /// </summary>
    private void NotifyGuardResult(Dictionary<int, GuardResult> guardResultMap)
    {
        if (onGuardResultSubject != null)
        {
            onGuardResultSubject.OnNext(guardResultMap);
        }
    }

    /// <summary>
    /// Creates the subject on first call, so subscribers attached before the first guard result see
    /// it, and later calls share the same subject.
    /// </summary>
    public IObservable<Dictionary<int, GuardResult>> OnGuardResultAsObservable()
    {
        if (onGuardResultSubject == null)
        {
            onGuardResultSubject = new Subject<Dictionary<int, GuardResult>>();
        }

        return onGuardResultSubject.AsObservable();
    }

    /// <summary>
    /// Builds the StampMessage only when a subject exists, so no object is allocated when nobody
    /// listens.
    /// </summary>
    private void NotifyStampMessage(int playerIndex, int stampId)
    {
        if (onStampMessageSubject != null)
        {
            StampMessage stampMessage = new StampMessage(playerIndex ,stampId);
            onStampMessageSubject.OnNext(stampMessage);
        }
    }

    public IObservable<StampMessage> OnStampMessageAsObservable()
    {
        if (onStampMessageSubject == null)
        {
            onStampMessageSubject = new Subject<StampMessage>();
        }

        return onStampMessageSubject.AsObservable();
    }

    /// <summary>
    /// Adds a BattleServer to this GameObject if it has none and hands it the Battle. It then
    /// clears and rebuilds Photon's cached send-message targets from every Photon.MonoBehaviour;
    /// OnDestroy clears that cache again.
    /// </summary>
    public void Prepare(BattleManager battleManager) {
        this.battleManager = battleManager;

        BattleServer server = NGUITools.AddMissingComponent<BattleServer> (gameObject);
        server.Prepare (battleManager.Battle);

        //ネットワーク関数をキャッシュして使い回す
        PhotonNetwork.SendMonoMessageTargets = null;
        PhotonNetwork.CacheSendMonoMessageTargets(typeof(Photon.MonoBehaviour));
    }

	// すべてのクライアント間でReadyになったかどうかを同期する
	public IObservable<UniRx.Unit> SyncReadyAsObservable(Phase phase) {
		// The phase is sent as its enum ordinal, for example Phase.Ready becomes 3, so every
		// client must use the same Phase ordering.
		int ready = (int)phase;
		return PhotonPropertyUtil.SyncCustomProperty("battle.ready", ready);
	}

    void OnDestroy() {
        PhotonNetwork.SendMonoMessageTargets = null;
        Instance = null;
    }

    // すべてのクライアント間でBattle.SecretCodeを共有する
    public IObservable<UniRx.Unit> SynchronizeSecretCodeAsync() {
        return Observable.FromCoroutine(() => SynchronizeSecretCode());
    }

    /// <summary>
    /// Each client first publishes its own code as a player property. The master then polls once
    /// per frame until every Photon player carries that key, and only after that writes the codes,
    /// taken in Battle.PlayerList order, as one room property. Non-master clients poll once per
    /// frame until that room property exists. The coroutine ends on every client only after the
    /// room array is present.
    /// </summary>
    IEnumerator SynchronizeSecretCode() {
        int secretCode = this.Battle.QuestProgressData.SecretCode;
        PhotonPropertyUtil.SetPlayerCustomPropertyImmediate(BattlePlayerProperty.SecretCode , secretCode);
        // Master Clientはすべてのプレイヤのシークレットコードが揃うまで待つ
        if (PhotonNetwork.isMasterClient) {
            for(;;) {
                bool isCompleted = PhotonNetwork.playerList.All(photonPlayer => photonPlayer.customProperties.ContainsKey(BattlePlayerProperty.SecretCode));
                if (isCompleted) {
                    break;
                }
                yield return null;
            }
            // The array holds each player's SecretCode from Battle.PlayerList; the wait loop above
            // only makes sure every Photon player has posted before the master publishes.
            int[] secretCodes = this.Battle.PlayerList.Select(player => player.SecretCode).ToArray();
            PhotonPropertyUtil.SetRoomCustomPropertyImmediate(BattleRoomProperty.SecretCodes , secretCodes);
        }
        else {
            for(;;) {
                bool isListRoomProperty = PhotonPropertyUtil.RoomCustomProperties.ContainsKey(BattleRoomProperty.SecretCodes);
                if (isListRoomProperty) {
                    break;
                }
                yield return null;
            }
        }
    }

    //--------------------------------------
    public IObservable<int> OnMoveNextWaveAsObservable() {
        return moveNextWaveSubject;
    }

    readonly int NO_TARGET_INDEX = -1;
    Subject<int> moveNextWaveSubject = new Subject<int>();


    /// <summary>
    /// Sends the next index, for example wave 2 when WaveIndex is 1, to all clients; on a
    /// non-master client the call does nothing.
    /// </summary>
    public void MoveNextWave() {

        // Master Client以外は処理しない
        RequestOnlyMaster("MoveNextWaveRPC" , Battle.WaveIndex + 1);
    }

    // すべてのクライアントにNextWaveを命令する
    [PunRPC]
    void MoveNextWaveRPC(int waveIndex) {
        // Runs on every client, the master included, because the request targets all.
        moveNextWaveSubject.OnNext(waveIndex);
    }
    //--------------------------------------

    public void GuardRequest(int damageFrameId)
    {
        Request("GuardRPC", damageFrameId, Battle.LocalPlayer.playerIndex);
    }

    [PunRPC]
    void GuardRPC(int frameId, int playerIndex)
    {
    }

    /// <summary>
    /// An Untouched result sends nothing; other results go to all clients with the local player
    /// index and the result as its enum number.
    /// </summary>
    public void GuardResultRequest(UnitActor actor, ShieldModel.Result result)
    {
        if (result == ShieldModel.Result.Untouched)
        {
            return;
        }

        Request("GuardResultRPC", Battle.LocalPlayer.playerIndex, actor.UniqueId, (int)result);
    }

    [PunRPC]
    void GuardResultRPC(int playerIndex, int unitId, int resultId)
    {
    }

    /// <summary>
    /// Like GuardResultRequest, Untouched is dropped; the player id is passed in rather than taken
    /// from the local player.
    /// </summary>
    public void GuardPlayerResultRequest(int playerId, ShieldModel.Result result)
    {
        if (result == ShieldModel.Result.Untouched)
        {
            return;
        }

        Request("GuardPlayerResultRPC", playerId, (int)result);
    }

    [PunRPC]
    void GuardPlayerResultRPC(int playerIndex, int resultId)
    {
    }

    /// <summary>
    /// A null target is sent as BattleUnit.NULL_UNIT_ID, and receivers pass whatever GetUnitActor
    /// returns for that id to the TargetManager.
    /// </summary>
    public void ChangeTarget(int playerId, UnitActor targetUnit)
    {
        int targetUnitId = BattleUnit.NULL_UNIT_ID;
        if (targetUnit != null)
        {
            targetUnitId = targetUnit.UniqueId;
        }

        Request("ChangeTargetRpc", playerId, targetUnitId);
    }

    [PunRPC]
    void ChangeTargetRpc(int playerId, int targetUnitId)
    {
        this.BattleManager.TargetManager.OnChangeTargetRpc(playerId, this.UnitManager.GetUnitActor(targetUnitId));
    }

    //--------------------------------------
    public void ExecuteTurnAction(UnitTurnActionCommand command) {
        command.Snapshot.Apply (this.Battle, false);
        TurnManager.Instance.ExecuteTurnAction (command);
    }

    /// <summary>
    /// Opens a server-side turn for the turn's unit and adds to that unit's turn count; each
    /// Prepare or Execute RPC that builds a command calls this first and EndTurnAction after.
    /// </summary>
    public void BeginTurnAction(Turn turn) {
        BattleUnit unit = turn.GetUnit ();
        this.Battle.UnitStore.BeginTurnActionInServer (unit);
        this.Battle.MeasurementStore.IncrementTurnCount (unit);
    }

    public void EndTurnAction(Turn turn) {
        this.Battle.UnitStore.EndTurnActionInServer ();
    }

    /// <summary>
    /// Only a controllable turn is forwarded, and only to the master client, which computes the
    /// attack.
    /// </summary>
    public void PrepareAttack(Turn turn, BattleUnit targetUnit, bool isChain) {
        if (turn.IsControllable) {
            RequestToMaster ("PrepareAttackRPC", turn, targetUnit.UniqueId, isChain);
        }
    }

    /// <summary>
    /// Runs on the master only, since it arrives through RequestToMaster. The attack is computed
    /// between Begin and EndTurnAction, and the resulting command goes to every client.
    /// </summary>
    [PunRPC]
    void PrepareAttackRPC(Turn turn, int targetUnitId, bool isChain) {
        BeginTurnAction (turn);
        UnitActor sourceActor = this.UnitManager.GetUnitActor (turn.SourceUnitId);
        UnitActor targetActor = this.UnitManager.GetUnitActor (targetUnitId);
        AttackActionCommand command = sourceActor.PrepareAttackRPC (turn, targetActor, isChain);
        EndTurnAction (turn);
        RequestOnlyMaster ("ExecuteAttackRPC", command);
    }

    /// <summary>
    /// Broadcasts from any caller, unlike the master-only broadcast inside PrepareAttackRPC.
    /// </summary>
    public void ExecuteAttack(AttackActionCommand command) {
        Request ("ExecuteAttackRPC", command);
    }

    [PunRPC]
    void ExecuteAttackRPC(AttackActionCommand command) {
        ExecuteTurnAction (command);
    }

    public void PrepareSkill(Turn turn, BattleUnit targetUnit, bool isChain) {
        if (turn.IsControllable) {
            RequestToMaster ("PrepareSkillRPC", turn, targetUnit.UniqueId, isChain);
        }
    }

    /// <summary>
    /// Master-side counterpart of PrepareAttackRPC for skills; ComputeSkill builds the command and
    /// Request sends it to all clients.
    /// </summary>
    [PunRPC]
    void PrepareSkillRPC(Turn turn, int targetUnitId, bool isChain) {
        BeginTurnAction (turn);
        UnitActor sourceActor = this.UnitManager.GetUnitActor (turn.SourceUnitId);
        UnitActor targetActor = this.UnitManager.GetUnitActor (targetUnitId);
        SkillActionCommand command = sourceActor.ComputeSkill (turn, targetActor, isChain);
        EndTurnAction (turn);
        Request ("ExecuteSkillRPC", command);
    }

    [PunRPC]
    void ExecuteSkillRPC(SkillActionCommand command) {
        ExecuteTurnAction (command);
    }

    public void ExecuteWaitAction(Turn turn) {
        if (turn.IsControllable) {
            RequestToMaster ("ExecuteWaitActionRPC", turn);
        }
    }

    /// <summary>
    /// Master side of a wait: records the wait, moves to the next turn with the extra flag set to
    /// true, and applies computed ailments before broadcasting. The order matters because the
    /// broadcast command is sent after these updates.
    /// </summary>
    [PunRPC]
    void ExecuteWaitActionRPC(Turn turn) {
        BeginTurnAction (turn);
        WaitActionCommand command = WaitActionCommand.Create (turn);
        this.Battle.MeasurementStore.DoWait (command.SourceUnit);
        TurnManager.Instance.MoveNextTurn (command, true);
        this.Battle.UnitStore.ApplyComputedAilments (command);
        EndTurnAction (turn);
        Request ("OnExecuteWaitActionRPC", command);
    }

    [PunRPC]
    void OnExecuteWaitActionRPC(WaitActionCommand command) {
        ExecuteTurnAction (command);
    }

    public void ExecuteSkipAction(Turn turn, Ailment ailment) {
        if (turn.IsControllable) {
            RequestToMaster ("ExecuteSkipActionRPC", turn, (int)ailment.Series);
        }
    }

    /// <summary>
    /// Same shape as the wait path, except the ailment series is sent as an int and cast back, and
    /// MoveNextTurn is called without the extra flag.
    /// </summary>
    [PunRPC]
    void ExecuteSkipActionRPC(Turn turn, int ailmentSeries) {
        BeginTurnAction (turn);
        SkipActionCommand command = SkipActionCommand.Create (turn, (AilmentSeries)ailmentSeries);
        TurnManager.Instance.MoveNextTurn (command);
        this.Battle.UnitStore.ApplyComputedAilments (command);
        EndTurnAction (turn);
        Request ("OnExecuteSkipActionRPC", command);
    }

    [PunRPC]
    void OnExecuteSkipActionRPC(SkipActionCommand command) {
        ExecuteTurnAction (command);
    }

    /// <summary>
    /// Enemy turns are not routed through the master. Every caller computes Begin and EndTurnAction
    /// locally, but only the master's command is broadcast, so all clients play the master's
    /// result.
    /// </summary>
    public void ExecuteEnemyAction(Turn turn) {
        BeginTurnAction (turn);
        EnemyActionCommand command = EnemyActionCommand.CreateCommand (turn);
        EndTurnAction (turn);
        RequestOnlyMaster ("ExecuteEnemyActionRPC", command);
    }

    [PunRPC]
    void ExecuteEnemyActionRPC(EnemyActionCommand command) {
        ExecuteTurnAction (command);
    }

    //--------------------------------------
    public void DamageRequest(UnitActor sourceUnit, GuardResultInfo guardResult) {
        RequestToMaster ("DamageRPC", guardResult);
    }

    /// <summary>
    /// Broadcasts a command the caller already holds, skipping the collection step in DamageRPC;
    /// only the master sends.
    /// </summary>
    public void DamageTimeOut(GuardDamageListCommand command) {
        RequestOnlyMaster ("OnDamageRPC", command);
    }

    /// <summary>
    /// Runs on the master. GuardManager collects results and returns a command only when it has one
    /// ready; a null return means nothing is sent yet.
    /// </summary>
    [PunRPC]
    void DamageRPC(GuardResultInfo guardResult) {
        GuardDamageListCommand command = GuardManager.Instance.AddGuardResult (guardResult);
        if (command != null) {
            RequestOnlyMaster ("OnDamageRPC", command);
        }
    }

    /// <summary>
    /// Applies the snapshot with its flag set to true, then for each guard damage runs every damage
    /// with that guard's result before telling GuardManager, the footer overlay, ComboManager and
    /// subscribers, in that order.
    /// </summary>
    [PunRPC]
    void OnDamageRPC(GuardDamageListCommand command) {
        command.Snapshot.Apply (this.Battle, true);

        foreach (var guardDamage in command.GuardDamages) {
            foreach (var damage in guardDamage.DamageFrame.damageList) {
                damage.Execute (guardDamage.Result);
            }
            GuardManager.Instance.ReceiveResult (guardDamage);
            this.BattleManager.UILayer.Footer.GuardOverlay.ReceiveGuardDamageResult (guardDamage);
            ComboManager.Instance.ApplyGuardResult (guardDamage);
            NotifyGuardResult (guardDamage.ResultMap);
        }
    }

    public void DestroyUnit(BattleUnit unit) {
        RequestOnlyMaster ("DeathUnitRPC", unit.UniqueId);
    }

    [PunRPC]
    void DeathUnitRPC(int targetUnitId) {
        UnitActor actor = this.UnitManager.GetUnitActor (targetUnitId);
        actor.Death ();
    }

    /// <summary>
    /// Wraps a single ailment in a one-element array so both entry points share one RPC.
    /// </summary>
    public void AddAilment(UnitActor targetUnit, Ailment ailment) {
        AddAilments (targetUnit, new Ailment[] { ailment });
    }

    public void AddAilments(UnitActor targetUnit, Ailment[] ailments) {
        Request ("AddAilmentsRPC", targetUnit.UniqueId, ailments);
    }

    /// <summary>
    /// Each ailment is added with the turn store's current LastWaitTime as its reference time.
    /// </summary>
    [PunRPC]
    void AddAilmentsRPC(int targetUnitId, Ailment[] ailments) {
        BattleUnit unit = this.Battle.UnitStore.FindUnit (targetUnitId);
        foreach (Ailment ailment in ailments) {
            unit.Ailment.AddAilment (ailment, this.Battle.TurnStore.LastWaitTime);
        }
    }

    /// <summary>
    /// Applies the snapshot before SphereManager runs the command, so the sphere effect sees the
    /// synchronized state.
    /// </summary>
    [PunRPC]
    void OnReceiveActivateSphereRPC(SphereActivateCommand command) {
        command.Snapshot.Apply (this.Battle, false);
        this.BattleManager.SphereManager.Execute (command);
    }

    public void SendStampMessage(int stampId) {
        int playerIndex = this.Battle.LocalPlayer.playerIndex;
        Request ("OnReceiveStampMessageRPC", playerIndex, stampId);
    }

    [PunRPC]
    void OnReceiveStampMessageRPC(int playerIndex, int stampId) {
        NotifyStampMessage (playerIndex, stampId);
    }

    /// <summary>
    /// Registers each assigned hero into the snapshot and revives it. Then each live hero gets
    /// LastWaitTime as its wait time and a new hero turn in the turn list. The list is sorted,
    /// stored in the snapshot, the retry is marked locally, and the snapshot goes to all clients,
    /// the sender included.
    /// </summary>
    public void RetryBattle() {
        BattleSnapshot snapshot = new BattleSnapshot ();

        foreach (var unit in this.Battle.UnitStore.HeroParty.AssignedUnits) {
            unit.RegisterSnapshot (snapshot);
            unit.Revive ();
        }

        List<Turn> turnList = this.Battle.TurnStore.TurnList;
        foreach (var unit in this.Battle.UnitStore.HeroParty.LiveUnits) {
            unit.SetWaitTime (this.Battle.TurnStore.LastWaitTime);
            Turn turn = Turn.GenerateUnitTurn (TurnType.Hero, unit, unit.WaitTime);
            turnList.Add (turn);
        }
        turnList.Sort ();
        snapshot.SetTurnList (turnList);

        this.Battle.SetBattleRetry ();
        Request ("OnReceiveRetryBattleRPC", snapshot);
    }

    [PunRPC]
    void OnReceiveRetryBattleRPC(BattleSnapshot snapshot) {
        // Applies with the flag false before the BattleManager restarts, so the retry logic starts
        // from the restored units and turns.
        snapshot.Apply (this.Battle, false);
        battleManager.OnRetryBattle ();
    }
    //--------------------------------------

    void RequestCore(string methodName, PhotonTargets target, params object[] parameters)
    {
        photonView.RPC (methodName, target, parameters);
        PhotonNetwork.SendOutgoingCommands ();
    }

    public void Request(string methodName, params object[] parameters)
    {
        RequestCore (methodName, PhotonTargets.All, parameters);
    }

    /// <summary>
    /// Non-master clients send nothing; the master sends to all, itself included.
    /// </summary>
    public void RequestOnlyMaster(string methodName, params object[] parameters)
    {
        if (PhotonNetwork.isMasterClient)
        {
            Request(methodName, parameters);
        }
    }

    public void RequestOthers(string methodName, params object[] parameters)
    {
        RequestCore (methodName, PhotonTargets.Others, parameters);
    }

    /// <summary>
    /// The master sends to every other client but not to itself; other callers send nothing.
    /// </summary>
    public void RequestOthersOnlyMaster(string methodName, params object[] parameters)
    {
        if (PhotonNetwork.isMasterClient)
        {
            RequestOthers(methodName, parameters);
        }
    }

    /// <summary>
    /// Targets one player and flushes right away, like RequestCore.
    /// </summary>
    public void RequestTo(string methodName, PhotonPlayer player, params object[] parameters)
    {
        photonView.RPC (methodName, player, parameters);
        PhotonNetwork.SendOutgoingCommands ();
    }

    public void RequestToMaster(string methodName, params object[] parameters)
    {
        RequestTo (methodName, PhotonNetwork.masterClient, parameters);
    }

    // すべてのクライアントに送信して、指定したコマンドの到着を待つ仕組み
    public IObservable<T> SendSynchronizeCommandAsync<T>(Func<T> commandFactory) where T : ISynchronizeCommand {
        int messageId = IssueMessageId ();
        var future = IssueCommandFuture (messageId);

        if (Battle.IsMasterClient) {
            T command = commandFactory();
            SendSynchronizeCommand (messageId, command);
        }

        return future.AsObservable().OfType<ISynchronizeCommand , T>();
    }

    int IssueMessageId()
    {
        // Increments atomically and returns the new value, so the first id is 1.
        return System.Threading.Interlocked.Increment ( ref messageId );
    }

    /// <summary>
    /// Reuses an existing future for the id. This covers the case where the RPC arrived before the
    /// local request, and the AsyncSubject then replays its completed value to late subscribers.
    /// </summary>
    AsyncSubject<ISynchronizeCommand> IssueCommandFuture(int messageId) {
        AsyncSubject<ISynchronizeCommand> future;

        if (!futureCommandMap.TryGetValue (messageId, out future)) {
            future = new AsyncSubject<ISynchronizeCommand> ();
            futureCommandMap.Add (messageId, future);
        }

        return future;
    }

    bool TryGetAndRemoveFuture(int messageId, out AsyncSubject<ISynchronizeCommand> future) {
        bool result = futureCommandMap.TryGetValue (messageId, out future);

        if (result) {
            futureCommandMap.Remove (messageId);
        }

        return result;
    }

    /// <summary>
    /// Wraps the command with its id so receivers can find the matching future.
    /// </summary>
    void SendSynchronizeCommand(int messageId, ISynchronizeCommand command) {
        SynchronizeCommandResult result = new SynchronizeCommandResult (messageId, command);
        Request ("OnReceiveSynchronizeCommandRPC", result);
    }

    [PunRPC]
    public void OnReceiveSynchronizeCommandRPC(SynchronizeCommandResult command) {
        var future = IssueCommandFuture (command.Id);

        future.OnNext (command.Command);
        future.OnCompleted ();
    }

    /// <summary>
    /// Non-master clients return at once; the master builds the next-turn command from the current
    /// turn list and broadcasts it.
    /// </summary>
    public void StartNextTurn() {
        if (!Battle.IsMasterClient) {
            return;
        }

        List<Turn> turnList = this.Battle.TurnStore.TurnList;
        NextTurn command = NextTurn.Create (turnList);
        RequestOnlyMaster ("OnStartNextTurnRPC" , command);
    }

    public IObservable<NextTurn> OnStartNextTurnAsObservable() {
        return onStartNextTurn.AsObservable();
    }

    [PunRPC]
    private void OnStartNextTurnRPC(NextTurn command) {
        // The snapshot is applied before OnNext, so subscribers see the updated turn order.
        command.Snapshot.Apply (this.Battle);
        onStartNextTurn.OnNext (command);
    }


    /// <summary>
    /// Only the master sends a snapshot, and it covers only the turn, combo and measurement stores.
    /// </summary>
    public void SendSnapshot() {
        if (!Battle.IsMasterClient) {
            return;
        }

        BattleSnapshot snap = new BattleSnapshot ();
        this.Battle.TurnStore.RegisterSnapshot (snap);
        this.Battle.ComboStore.RegisterSnapshot (snap);
        this.Battle.MeasurementStore.RegisterSnapshot (snap);
        RequestOnlyMaster ("OnReceiveSnapshot" , snap);
    }

    [PunRPC]
    private void OnReceiveSnapshot(BattleSnapshot snap) {
        snap.Apply (this.Battle);
    }

    /// <summary>
    /// The RealmBonus flag is set on every client that calls this, while the factory runs only on
    /// the master. Each live hero whose RealmId equals its owner's RealmId has CurrentSp set to
    /// half its CurrentMaxSp rounded up, for example a max of 7 gives 4. The hero also gets an
    /// effect-only damage tagged RealmBonus in a single frame, and every client then executes the
    /// received command.
    /// </summary>
    public IObservable<UniRx.Unit> ApplyRealmBonusAsync() {

        this.Battle.SetBattleFlag(BattleFlag.RealmBonus);

        return SendSynchronizeCommandAsync(() => {
            WaveIntervalCommand command = new WaveIntervalCommand();

            int friendRealmId = SingletonMonoBehaviour<UserService>.Instance.Player.RealmId;

            DamageFrame frame = new DamageFrame();
            command.DamageFrameList.Add(frame);

            foreach (var unit in this.Battle.HeroParty.LiveUnits) {
                if (unit.RealmId == unit.OwnerPlayer.RealmId) {
                    unit.RegisterSnapshot(command.Snapshot);
                    // 回復
                    unit.CurrentSp = Mathf.CeilToInt(unit.CurrentMaxSp * 0.5f);
                    Damage damage = Damage.EffectOnly(unit, EffectType.None);
                    damage.EffectType = EffectType.RealmBonus;
                    frame.AddDamage(damage);
                }
            }
            return command;
        })
        .ContinueWith(command => command.ExecuteAsync());
    }

    /// <summary>
    /// Master-side factory: each live hero's move-wave status effect adds its entries to the
    /// command, and all clients execute the result once it arrives.
    /// </summary>
    public IObservable<UniRx.Unit> ApplyMoveWaveAbilityEffectAsync() {
        return SendSynchronizeCommandAsync(() => {
            WaveIntervalCommand command = new WaveIntervalCommand();

            foreach (var unit in this.Battle.HeroParty.LiveUnits) {
                unit.MoveWaveStatusEffect.ComputeStatusEffects(command, unit);
            }
            return command;
        })
            .ContinueWith(command => command.ExecuteAsync());
    }

    // インターバルで実行するコマンド
    public class WaveIntervalCommand : IDamageStore , ISynchronizeCommand {

        public WaveIntervalCommand() {
            Snapshot = new BattleSnapshot ();
            DamageFrameList = new List<DamageFrame> ();
        }

        public BattleSnapshot Snapshot { get; private set;}
        public List<DamageFrame> DamageFrameList { get; private set; }

        /// <summary>
        /// Returns the last frame added; with an empty list the index is -1 and the indexer throws.
        /// </summary>
        public DamageFrame CurrentFrame {
            get {
                int index = DamageFrameList.Count - 1;
                return DamageFrameList [index];
            }
        }

        public Battle Battle {
            get{ return global::Battle.Instance;}
        }

        /// <summary>
        /// The write order, snapshot then frame list, must match Deserialize exactly.
        /// </summary>
        public void Serialize (CustomTypeBuffer buffer) {
            buffer.WriteCustomType<BattleSnapshot> (Snapshot);
            buffer.WriteCustomTypeList<DamageFrame> (DamageFrameList);
        }

        /// <summary>
        /// Reads into the snapshot and list created by the constructor rather than replacing them.
        /// </summary>
        public void Deserialize (CustomTypeBuffer buffer) {
            buffer.ReadCustomType<BattleSnapshot> (Snapshot);
            buffer.ReadCustomTypeList<DamageFrame> (DamageFrameList);
        }

        public IObservable<UniRx.Unit> ExecuteAsync() {
            return Observable.FromCoroutine(() => ExecuteCoroutine());
        }

        // ALART!
        // 毎クライアントの種類で、このコルーチンが動くことはあらかじめ了承して使う事
        public IEnumerator ExecuteCoroutine() {
            // Applies the snapshot with its flag set to true, then executes each frame's damages
            // and waits 0.3 seconds after each frame, the last included. Two frames therefore take
            // about 0.6 seconds.
            Snapshot.Apply(this.Battle, true);

            foreach (var damageFrame in DamageFrameList) {
                foreach (var damage in damageFrame.damageList) {
                    damage.Execute ();
                }
                yield return new WaitForSeconds (0.3f);
            }
        }
    }

    // すべてのクライアントが揃ってから一斉に発行する
    public enum SynchronizeCommandType {
        /// <summary>
        /// The numbers are written to the wire as a short, so values must stay stable across
        /// clients.
        /// </summary>
        None = 0,

        WaveInterval = 1,
    }

    // すべてのクライアントが揃ってから一斉に発行する
    public interface ISynchronizeCommand : ICustomType {
        IObservable<UniRx.Unit> ExecuteAsync ();

        IEnumerator ExecuteCoroutine ();
    }

    // 通信するから型とかも送る
    public class SynchronizeCommandResult : ICustomType {

        public int Id;

        public SynchronizeCommandType Type;

        public ISynchronizeCommand Command;

        public SynchronizeCommandResult() {
            Id = -1;
            Type = SynchronizeCommandType.None;
            this.Command = null;
        }

        public SynchronizeCommandResult(int id, SynchronizeCommandType type) {
            Id = id;
            Type = type;
            this.Command = null;
        }

        /// <summary>
        /// GetCommandType throws for a command type missing from the factory maps, so a new command
        /// needs an enum value and entries in both COMMAND_KEY_TO_TYPE_MAP and
        /// CUSTOM_TYPE_ALLOCATOR_MAP.
        /// </summary>
        public SynchronizeCommandResult(int id, ISynchronizeCommand command) {
            this.Id = id;
            Type = SynchronizeCommandFactory.GetCommandType (command);
            this.Command = command;
        }

        public void Serialize (CustomTypeBuffer buffer)
        {
            buffer.WriteInt (Id);
            buffer.WriteShort ((short)Type);
            // Command must be set here; a result built by the id and type constructor has a null
            // Command.
            Command.Serialize(buffer);
        }

        public void Deserialize (CustomTypeBuffer buffer)
        {
            Id = buffer.ReadInt ();
            Type = (SynchronizeCommandType)buffer.ReadShort();
            // For an unknown type the factory returns null and reads nothing more from the buffer.
            Command = SynchronizeCommandFactory.Create (Type, buffer);
        }

        public static class SynchronizeCommandFactory {
            private static readonly Dictionary<SynchronizeCommandType, Type> COMMAND_KEY_TO_TYPE_MAP = new Dictionary<SynchronizeCommandType, Type>(){
                {SynchronizeCommandType.WaveInterval, typeof(WaveIntervalCommand)},
            };

            /// <summary>
            /// Built by inverting the key-to-type map, so each command class may appear only once
            /// there.
            /// </summary>
            private static readonly Dictionary<Type, SynchronizeCommandType> COMMAND_TYPE_TO_KEY_MAP = 
                System.Linq.Enumerable.ToDictionary(COMMAND_KEY_TO_TYPE_MAP, x => x.Value, x => x.Key);

            private static readonly Dictionary<SynchronizeCommandType, Func<ISynchronizeCommand>> CUSTOM_TYPE_ALLOCATOR_MAP = 
                new Dictionary<SynchronizeCommandType,Func<ISynchronizeCommand>>() {
                    {SynchronizeCommandType.WaveInterval, () => new WaveIntervalCommand()},
            };


            public static ISynchronizeCommand Create(SynchronizeCommandType type) {
                if (CUSTOM_TYPE_ALLOCATOR_MAP.ContainsKey (type) == false) {
                    return null;
                }

                return CUSTOM_TYPE_ALLOCATOR_MAP [type] ();
            }

            /// <summary>
            /// Allocates an empty command for the type and fills it from the buffer; an
            /// unregistered type yields null without touching the buffer.
            /// </summary>
            public static ISynchronizeCommand Create(SynchronizeCommandType type, CustomTypeBuffer buffer) {
                ISynchronizeCommand command = Create (type);

                if (command != null) {
                    command.Deserialize (buffer);
                }

                return command;
            }

            public static SynchronizeCommandType GetCommandType(ISynchronizeCommand command) {
                Type type = command.GetType ();
                return COMMAND_TYPE_TO_KEY_MAP [type];
            }
        }
    }

	// Pause命令(Master Client Only)
	public void Pause() {

	}
	
	// RestartPause命令(Client Only)
	public void Restart() {
		
	}

    // Master Client Only
    public class NextTurn : ICustomType {
        /// <summary>
        /// Id 0 is a placeholder that Create and Deserialize overwrite.
        /// </summary>
        public NextTurn()
            : this(0) {
        }

        public NextTurn(int turnId) {
            this.NextTurnId = turnId;
            this.Snapshot = new BattleSnapshot();
        }

        public int NextTurnId { get; set; }

        public BattleSnapshot Snapshot { get; private set; }

        /// <summary>
        /// Takes the first turn's id as the next turn, so the list must be non-empty and already
        /// ordered. The snapshot carries the whole turn list plus the measurement store.
        /// </summary>
        public static NextTurn Create(List<Turn> turnList) {
            NextTurn command = new NextTurn ();
            command.Snapshot.SetTurnList (turnList);
            command.NextTurnId = turnList [0].Id;
            command.Battle.MeasurementStore.RegisterSnapshot (command.Snapshot);
            return command;
        }

        public Battle Battle {
            get {
                return global::Battle.Instance;
            }
        }

        /// <summary>
        /// Writes the id before the snapshot, the same order Deserialize reads.
        /// </summary>
        public void Serialize(CustomTypeBuffer buffer) {
            buffer.WriteInt (NextTurnId);
            buffer.WriteCustomType<BattleSnapshot> (Snapshot);
        }

        public void Deserialize(CustomTypeBuffer buffer) {
            NextTurnId = buffer.ReadInt ();
            buffer.ReadCustomType<BattleSnapshot> (Snapshot);
        }
    }
}
