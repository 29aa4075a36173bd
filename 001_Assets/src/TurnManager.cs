/*
 * Drives the battle's turn cycle over the shared TurnStore list. PrepareTurnOrder, on the master
 * client only, builds each wave's order, and HeadQuarter's next-turn event enters a turn by
 * obtaining a PlayerUnitTask or EnemyUnitTask on the acting unit. After a command, MoveNextTurn
 * re-queues the unit and prunes the list. StopChainRPC waits for queued commands to complete and
 * syncs a room counter over Photon; then the master picks the next turn or ends the wave. Pause
 * defers entering a turn, and observables publish wave, chain-exit, current-turn and order
 * changes.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using System;
using System.Linq;
using System.Collections;

public class TurnManager : BattleMonoBehaviour
{
    /// <summary>
    /// Holds Clone() results of the turns taken by SaveTurnOrder, replayed by RestoreTurnOrder.
    /// </summary>
    public List<Turn> savedTurnList = new List<Turn>();

    /// <summary>
    /// Turn ids whose end-of-chain sync is running; key and value are the same id. StopChainRPC
    /// adds one so repeated calls start a single sync, and JudgeNextTurn removes it.
    /// </summary>
    private Dictionary<int, int> syncTurnMap = new Dictionary<int, int>();

    //ターン制御
    public int LatestTurnId;
    /// <summary>
    /// Id of the turn being played; force-notified so re-entering the same id still notifies, and
    /// set to 0 when a chain stops.
    /// </summary>
    [SerializeField]
    public IntReactiveProperty CurrentTurnId = new IntReactiveProperty();
    /// <summary>
    /// Last id passed to EnterTurn, force-notified even when unchanged.
    /// </summary>
    [SerializeField]
    public IntReactiveProperty SyncTurnId = new IntReactiveProperty();

    /// <summary>
    /// Commands started by ExecuteTurnAction, in start order; WaitTurnActionEndCoroutine drains it
    /// from the front as each reports IsCompleted.
    /// </summary>
    private Queue<TurnActionCommand> actionQueue = new Queue<TurnActionCommand>();
    /// <summary>
    /// Turn id that arrived while paused; 0 means none, which holds because OnStartNextTurn never
    /// stores 0.
    /// </summary>
    private int resumeTurnId;
    private bool isPause;

    //ウェーブ待機中の行動順予測ナビ表示
    private TurnMarker turnMarker;

    //イベント
    private Subject<int> onEnterWave = new Subject<int>();
    /// <summary>
    /// Fires with every id from HeadQuarter's next-turn event, including 0, before pause handling.
    /// </summary>
    private Subject<int> onExitChainTurn = new Subject<int>();
    /// <summary>
    /// Carries no data; subscribers get the list through OnChangeTurnOrderAsObservable.
    /// </summary>
    private Subject<UniRx.Unit> onChangeTurnOrderSubject = new Subject<UniRx.Unit>();


    public static TurnManager Instance
    {
        get {

            // Resolved through the BattleManager singleton rather than held by this class.
            return SingletonMonoBehaviour<BattleManager>.Instance.TurnManager;
        
        }
    }

    private TurnOrderPresenter TurnOrderPresenter
    {
        get { return this.BattleManager.UILayer.Header.turnOrder; }
    }

    public TurnStore TurnStore
    {
        get { return this.Battle.TurnStore; }
    }

    public List<Turn> TurnList
    {
        get { return this.Battle.TurnStore.TurnList; }
    }

    public Dictionary<int, int> SyncTurnMap
    {
        get { return syncTurnMap; }
    }

    public Queue<TurnActionCommand> ActionQueue
    {
        get { return actionQueue; }
    }

    public IObservable<int> OnEnterWave()
    {
        return onEnterWave.AsObservable();
    }

    public IObservable<int> OnExitChainTurn()
    {
        return onExitChainTurn;
    }

    public IObservable<IEnumerable<Turn>> OnChangeTurnOrderAsObservable()
    {
        return onChangeTurnOrderSubject.Select(_ =>
        {
            // Shows the list from the latest entered turn onward. index > 0 sends both not found
            // (-1) and already first (0) to the whole list; e.g. latest at index 3 skips three
            // entries. Skip is lazy, so the list is read when enumerated, not when the event
            // fires.
            var index = TurnList.FindIndex(turn => turn.Id == LatestTurnId);
            return (index > 0) ? TurnList.Skip(index) : TurnList;
        });
    }

    public IObservable<Turn> OnChangeCurrentTurnAsObservable()
    {
        return CurrentTurnId.Select(turnId =>
        {
            // Publish().RefCount() shares one CurrentTurnId subscription among all subscribers, so
            // each id change goes through FindTurn once.
            return FindTurn(turnId);

        }).Publish().RefCount();
    }

    public ActionTask CurrentAction { get; private set; }

    public int TurnCount { get; private set; }


    public Turn CurrentTurn
    {
        // With guards only the property object; a missing turn comes back as null.
        get { return CurrentTurnId.With(x => FindTurn(x.Value)); }
    }

    public int CurrentTime
    {
        // 0 when there is no current turn, because With returns default(int).
        get { return CurrentTurn.With(turn => turn.WaitTime); }
    }


    public bool IsPause
    {
        get
        {
            return isPause;
        }
    }

    public void Pause(bool isPause)
    {
        this.isPause = isPause;

        // Unpausing replays the one turn deferred by OnStartNextTurn; resumeTurnId is cleared
        // before EnterTurn so a pause inside it can store a new one.
        if (!this.isPause && resumeTurnId != 0)
        {
            var resumeTurnId = this.resumeTurnId;
            this.resumeTurnId = 0;

            EnterTurn(resumeTurnId);
        }
    }


    private void PrepareEvents()
    {
        // AddTo ties the subscription to this component's lifetime; each Prepare call adds another
        // subscription, so calling it twice would enter each turn twice.
        HeadQuarter.OnStartNextTurnAsObservable().Subscribe(nextTurn =>
        {
            this.OnStartNextTurn(nextTurn.NextTurnId);
        }).AddTo(this);
    }


    //リザルト後にリトライした場合のターン開始
    public void EnterTurnImmediate()
    {
        // First() throws on an empty list, so the order must already be built or restored.
        var turn = TurnList.First();
        EnterTurn(turn.Id);
    }

    private void EnterTurn(int turnId)
    {
        // TurnCount and SyncTurnId update before the lookup, so they change even when the id is
        // not found.
        TurnCount++;

        SyncTurnId.SetValueAndForceNotify(turnId);

        Turn turn = FindTurn(turnId);
        if(turn == null)
        {
            return;
        }

        // The task's EnterTask runs before SetCurrentTurn, so CurrentTurnId observers fire after
        // the task has started.
        ActionTask action = GetTurnAction(turn);
        CurrentAction = action;
        action.EnterTask(turn);
        SetCurrentTurn(turn);
    }

    private void SetCurrentTurn(Turn turn)
    {
        // Recorded so the second-wave setup can reduce hero wait times by this turn's WaitTime.
        this.TurnStore.LastWaitTime = turn.WaitTime;

        LatestTurnId = turn.Id;
        CurrentTurnId.SetValueAndForceNotify(turn.Id);

        onChangeTurnOrderSubject.OnNext(UniRx.Unit.Default);
    }


    public void CleanupTurns()
    {
        this.Battle.TurnStore.CleanupTurns();
    }

    public List<Turn> RecalculateWaitTime()
    {
        this.Battle.TurnStore.RecalculateWaitTime(true);

        return this.Battle.TurnStore.TurnList;
    }

    public void MoveNextTurn(TurnActionCommand command, bool isWaitAction)
    {
        // Precondition: command.TurnId must be in the list, since the result is dereferenced. The
        // unit's next turn is appended before pruning, using the wait time ProgressTurn leaves on
        // the unit.
        var turn = FindTurn(command.TurnId);
        turn.TargetUnitId = command.TargetUnitId;
        turn.Result = TurnResult.Normal;

        //次のターンを登録
        var nextTurn = RecycleUnitTurn(command, turn, isWaitAction);

        //該当Actionまでのターンを削除
        this.Battle.TurnStore.RemovePreviousTurns(command.TurnId);
        //Cleanup TurnList before command.Snapshot.SetTurnList called.
        CleanupTurns();
        //変更されたWaitTimeを反映
        RecalculateWaitTime();

        // Runs after recycling, pruning, cleanup and recalculation, so the chainable turn is
        // searched in the updated list; with none found, NextTurnId keeps its value.
        if (command.IsActiveTurn && Battle.ComboStore.IsChainable)
        {
            var chainableTurn = this.TurnStore.FindChainableTurn(command.TurnId);
            if (chainableTurn != null)
            {
                command.NextTurnId = chainableTurn.Id;
            }
        }

        // The snapshot receives the list after all of the above changes, including the recycled
        // turn.
        command.Snapshot.SetTurnList(TurnList);
    }

    public void MoveNextTurn(TurnActionCommand command)
    {
        MoveNextTurn(command, false);
    }

    public void SkipNextTurn(TurnActionCommand command)
    {
        // Same path as a normal move; skipping is not distinguished here.
        MoveNextTurn(command, false);
    }

    public void Prepare()
    {
        PrepareEvents();
    }

    public void Teardown()
    {
        //接続が切られるとRPC送信不可能なので
        //ターンの一斉解除は適正
        TeardownTurnOrderAll();

        // The marker is created lazily by ShowTurnMarker, so it may not exist yet.
        if(turnMarker != null)
        {
            Destroy(turnMarker.gameObject);
        }
    }

    //入場演出開始
    public void StartWave()
    {
        // Wave-entry subscribers are notified before the next turn is requested.
        onEnterWave.OnNext(Battle.WaveIndex);
        StartNextTurn();
    }

    public Turn FindTurn(int id)
    {
        return this.TurnStore.FindTurn(id);
    }

    public Turn FindNextTurn(int turnId)
    {
        return this.TurnStore.FindNextTurn(turnId);
    }


    public ActionTask GetTurnAction(Turn turn)
    {
        ActionTask action = null;
        // Only Hero and Monster turns get a task; any other type returns null.
        switch(turn.Type)
        {
        case TurnType.Hero:
            {
                var actor = UnitManager.GetUnitActor(turn.SourceUnitId);
                action = actor.gameObject.AddMissingComponent<PlayerUnitTask>();
            }
            break;
        case TurnType.Monster:
            {
                var actor = UnitManager.GetUnitActor(turn.SourceUnitId);
                action = actor.gameObject.AddMissingComponent<EnemyUnitTask>();
            }
            break;
        }

        return action;
    }

    public void SpawnTurnOrderNav(UnitType unitType, BattleParty battleParty)
    {
        foreach(var unit in battleParty.AssignedUnits)
        {
            // One presenter entry per assigned unit of the party.
            TurnOrderPresenter.Spawn(unit);    
        }
    }

    //行動順の初期化
    public void PrepareTurnOrder(int waveIndex)
    {
        // Only the master client builds the order; other clients return with the list untouched.
        if(!PhotonNetwork.isMasterClient) { return; }

        // Tutorial wins over a pending resume, and resume over the wave index; e.g. resuming in
        // wave 2 keeps the units' current wait times instead of the second-wave rules.
        if(Battle.IsTutorial)
        {
            PrepareTutorialTurnOrder(waveIndex);
        }
        else
        if(TurnStore.IsResume)
        {
            this.PrepareTurnOrderWhenResume();
        }
        else
        if(waveIndex > 0)
        {
            PrepareTurnOrderWhenSecondWave();
        }
        else
        {
            PrepareTurnOrderWhenFirstWave();
        }
    }

    public void PrepareTurnOrderWhenFirstWave()
    {
        // Heroes then monsters are appended and sorted by Turn's own comparison; List.Sort is not
        // stable, so equal turns may not keep this append order.
        foreach(var unit in Battle.HeroParty.LiveUnits)
        {
            unit.InitializeWaitTime();
            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        foreach(var unit in Battle.MonsterParty.LiveUnits)
        {
            unit.InitializeWaitTime();
            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        TurnList.Sort();
        // A fresh wave starts LastWaitTime at 0.
        this.TurnStore.LastWaitTime = 0;
    }

    private void PrepareTurnOrderWhenSecondWave()
    {
        foreach(var unit in Battle.HeroParty.LiveUnits)
        {
            // Heroes carry over: their wait time is reduced by the last entered turn's wait time,
            // while monsters get fresh second-wave values.
            unit.ReduceWaitTime(this.TurnStore.LastWaitTime);

            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        foreach(var unit in Battle.MonsterParty.LiveUnits)
        {
            unit.InitializeWaitTimeInSecondWave();

            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        TurnList.Sort();
        this.TurnStore.LastWaitTime = 0;
    }

    private void PrepareTurnOrderWhenResume()
    {
        foreach(var unit in Battle.HeroParty.LiveUnits)
        {
            // Resume keeps each unit's current wait time, with no initialisation or reduction.
            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        foreach(var unit in Battle.MonsterParty.LiveUnits)
        {
            var turn = Turn.GenerateUnitTurn(unit);
            this.TurnList.Add(turn);
        }

        // Cleared so the next PrepareTurnOrder follows the wave rules.
        this.TurnStore.IsResume = false;

        TurnList.Sort();
    }


    public void PrepareTutorialTurnOrder(int waveIndex)
    {
        // Each unit's wait time is set from its scripted turn before the tutorial service applies
        // its own wait times.
        TurnList.Clear();

        TutorialService.Instance.GetTutorialTurns(this.UnitManager, waveIndex).ForEach(turn =>
        {
            var unit = turn.GetUnit();
            unit.SetWaitTime(turn.WaitTime);

            TurnList.Add(turn);
        });

        TutorialService.Instance.ApplyWaitTimeFromTurns();
        TurnList.Sort();

        this.TurnStore.LastWaitTime = 0;
    }

    //戦闘終了で一斉全消し
    public void TeardownTurnOrderAll()
    {
        // Clears the data and every presenter entry; the wave variant below also hides both
        // navigations.
        TurnList.Clear();
        TurnOrderPresenter.TeardownAll();
    }

    //scene遷移せずに一部だけ消す機能
    public void TeardownTurnOrderWave()
    {
        TurnList.Clear();
        TurnOrderPresenter.TeardownWave();

        HideTurnMarker();
        HideWaitNavi();
    }

    //TurnMarker主人公ユニット待機中の次手番ナビゲーションの表示/非表示
    public void ShowTurnMarker(UnitActor actor)
    {
        if(turnMarker == null)
        {
            // Instantiated once and kept; parented to the target root and moved to its layer.
            var resource = Resources.Load<GameObject>("Battle/Prefabs/UI/TurnMarker");
            var obj = GameObject.Instantiate(resource) as GameObject;
            var t = obj.transform;
            t.SetParent(TargetManager.TargetRootObject.transform, false);
            t.ChangeLayerForceRecursively(TargetManager.TargetRootObject.layer);
            t.localRotation = Quaternion.identity;

            turnMarker = obj.GetComponent<TurnMarker>();
        }

        turnMarker.Show(actor);
    }

    public void HideTurnMarker()
    {
        if(turnMarker != null)
        {
            turnMarker.Hide();
        }
    }

    //TurnOrderNavi上の次手番ナビゲーションの表示/非表示
    public void ShowWaitNavi(int index)
    {
        TurnOrderPresenter.ShowWaitNavi(index);
    }

    public void HideWaitNavi()
    {
        TurnOrderPresenter.HideWaitNavi();
    }

 
    public void ExecuteTurnAction(UnitTurnActionCommand command)
    {
        // Queued first, so the turn sync waits for this command even if it completes during
        // Execute.
        actionQueue.Enqueue(command);

        // TurnId 0 or below skips the chain result, hiding the navigation and the target lock.
        if(command.TurnId > 0)
        {
            ComboManager.SetChainResult(command.TurnId, command.IsChain);

            HideTurnMarker();
            HideWaitNavi();

            TargetManager.Lock();
        }

        //前のアクションをキャンセル
        command.SourceActor.TurnAction.ExitTask(command);

        //戦闘行動に移る
        command.Execute();
    }

    public void ChainNextTurn(TurnActionCommand command, bool isControllable)
    {
        // No next id, or a next turn no longer in the list, ends the chain through StopChainRPC,
        // which starts the turn sync.
        if(command.NextTurnId == 0)
        {
            StopChainRPC(command.TurnId);
            return;
        }

        Turn turn = FindTurn(command.NextTurnId);
        if(turn == null)
        {
            StopChainRPC(command.TurnId);
            return;
        }

        PlayerTurnActionCommand playerCommand = command as PlayerTurnActionCommand;
        // playerCommand is null when the command is not a PlayerTurnActionCommand; it is passed on
        // as is.
        ComboManager.Instance.PrepareChain(turn.Id, playerCommand);

        ActionTask action = GetTurnAction(turn);
        CurrentAction = action;
        // Uses ChainEnterTask instead of EnterTask and leaves TurnCount and SyncTurnId untouched,
        // so a chained turn is not counted.
        action.ChainEnterTask(turn, command);
        SetCurrentTurn(turn);
    }

    private IEnumerator SynchronizeTurnCoroutine(int turnId)
    {
        // Every queued command must complete before the room counter is bumped, and the next turn
        // is judged only after the sync.
        yield return WaitTurnActionEndCoroutine();
        yield return SynchronizeTurnCount();

        JudgeNextTurn(turnId);
    }

    private IEnumerator WaitTurnActionEndCoroutine()
    {
        //Actionコマンドがcompleteとなるまでループさせる
        while(actionQueue.Count > 0)
        {
            // Only the front is checked, so a completed command behind an unfinished one waits;
            // each yield waits one frame.
            TurnActionCommand command = actionQueue.Peek();
            //完了していたら削除して次に進む
            if(command.IsCompleted)
            {
                actionQueue.Dequeue();
            }
            else
            {
                yield return null;
            }
        }
    }

    private IEnumerator SynchronizeTurnCount()
    {
        // Reads the room counter (0 if absent) and writes it plus one, e.g. 4 becomes 5, then
        // yields to the property sync coroutine.
        int count = PhotonPropertyUtil.GetRoomCustomProperty(BattleRoomProperty.TurnSyncCount, 0) + 1;

        yield return PhotonPropertyUtil.SyncCustomPropertyCoroutine(BattleRoomProperty.TurnSyncCount, count);
    }


    //ターン同期完了後に此方で計算した次ターンに移動する
    private void JudgeNextTurn(int syncTurnId)
    {
        // Releasing the id lets a later StopChainRPC for the same turn start a new sync.
        if(syncTurnMap.ContainsKey(syncTurnId))
        {
            syncTurnMap.Remove(syncTurnId);
        }

        UnitManager.ResetTargetLock();
        UnitManager.AdjustUnitGauge();

        ComboManager.Instance.Clear();

        // Only the master prunes up to the synced turn, recalculates, saves progress and requests
        // the next turn; other clients only reset the local state above.
        if(PhotonNetwork.isMasterClient)
        {
            var last = TurnStore.RemoveWhileTurns(syncTurnId);

            CleanupTurns();
            RecalculateWaitTime();

            Battle.MeasurementStore.ResetChain();
            Battle.SaveProgressData();

            // A defeated side ends the wave or battle instead of starting another turn.
            if(CheckShowdown()) { return; }

            //次の位置までターンを回す
            StartNextTurn();
        }
    }

    //全滅処理
    public bool CheckShowdown()
    {
        //主人公が全滅
        if(Battle.HeroParty.IsLosed)
        {
            //最終ボス戦の場合は主人公全滅でも戦闘終了
            if(Battle.IsLastBattle && Battle.MonsterParty.IsLosed)
            {
                // Both sides down in the last battle counts as finishing, not game over.
                HeadQuarter.SendSnapshot();
                BattleManager.NextWaveOrFinish();
            }
            else
            {
                HeadQuarter.SendSnapshot();
                BattleManager.GameOver();
            }

            return true;
        }

        //モンスターが全滅
        if(Battle.MonsterParty.IsLosed)
        {
            // The snapshot is sent before the transition in every branch.
            HeadQuarter.SendSnapshot();

            BattleManager.NextWaveOrFinish();

            return true;
        }

        return false;
    }

    public void MoveNextWaveForce()
    {
        // Kills each live monster on the server and client sides, then advances the wave without a
        // showdown check.
        foreach(var actor in UnitManager.MonsterParty.LiveUnits)
        {
            actor.Unit.InstantDeathInServer();
            actor.Unit.RefreshClientHp();
            actor.Death();
        }

        CleanupTurns();
        UnitManager.ResetTargetLock();

        BattleManager.NextWaveOrFinish();
    }

    public void StartNextTurn()
    {
        HeadQuarter.StartNextTurn();
    }

    private void OnStartNextTurn(int turnId)
    {
        // The store's SyncTurnId and chain-exit subscribers are updated before the zero and pause
        // checks, so they also see 0.
        this.TurnStore.SyncTurnId.SetValue(turnId);
        onExitChainTurn.OnNext(turnId);

        // 0 means there is no turn to enter.
        if(turnId == 0) { return; }

        if(isPause)
        {
            // Only the latest id is kept while paused; an earlier deferred id is overwritten.
            resumeTurnId = turnId;
        }
        else
        {
            EnterTurn(turnId);
        }
    }

    private Turn RecycleUnitTurn(TurnActionCommand command, Turn turn, bool isWaitAction = false)
    {
        // Non-unit turns are not re-queued and yield null.
        if(!turn.IsUnitTurn) { return null; }

        BattleUnit unit = turn.GetUnit();
        // ProgressTurn sets the unit's new WaitTime, which the new turn copies; it is appended at
        // the end while the old turn stays until RemovePreviousTurns.
        unit.ProgressTurn(command, isWaitAction);
        var nextTurn = Turn.GenerateUnitTurn(turn.Type, unit, unit.WaitTime);

        TurnList.Add(nextTurn);

        return nextTurn;
    }


    //=====================================
    //リトライ
    //=====================================

    public void RetryWave()
    {
        // Passes TurnID.None as the sync id, so the master prunes, saves and starts the next turn
        // as after a chain.
        JudgeNextTurn(TurnID.None);
    }

    //初回ウェーブの行動順の保存と復元
    public void SaveTurnOrder()
    {
        savedTurnList.Clear();

        foreach(var turn in TurnList)
        {
            // Stores Clone() results rather than the live turn objects.
            savedTurnList.Add(turn.Clone());
        }     
    }

    public void RestoreTurnOrder()
    {
        TurnList.Clear();

        foreach(var turn in savedTurnList)
        {
            // Each unit's wait time is reset to its saved turn's, and a fresh clone is added so
            // the saved list can be restored again.
            var unit = turn.GetUnit();
            unit.SetWaitTime(turn.WaitTime);
            TurnList.Add(turn.Clone());
        }

        this.TurnStore.LastWaitTime = 0;
        // Not sorted here; the restored list keeps the order it had when saved.
        NotifyChangeTurnOrder();
    }



    //中断復帰用
    public void ApplyTurnSnapshot(BattleSnapshot snapshot)
    {
        // A snapshot without a turn list leaves the current order in place.
        if(snapshot.TurnList == null)
        {
            return;
        }

        OnUpdateTurnList(snapshot.TurnList);
    }

    public void NotifyChangeTurnOrder()
    {
        onChangeTurnOrderSubject.OnNext(UniRx.Unit.Default);
    }

    private void OnUpdateTurnList(IEnumerable<Turn> turns)
    {
        // Replaces the contents in place, keeping the same list object TurnStore holds.
        TurnList.Clear();
        TurnList.AddRange(turns);

        NotifyChangeTurnOrder();
    }

    public void StopChain(int turnId, bool isControllable)
    {
        // Non-controlling clients do nothing; the controller passes the RPC name and turn id to
        // HeadQuarter.Request.
        if(!isControllable) { return; }

        HeadQuarter.Request("StopChainRPC", turnId);
    }

    [PunRPC]
    private void StopChainRPC(int turnId)
    {
        //同じTurnIdのSyncTurnCoroutineが複数回呼ばれることを防ぐ
        if(syncTurnMap.ContainsKey(turnId))
        {
            return;
        }

        // Stored before the coroutine starts, so a repeat call during the sync returns early.
        syncTurnMap.Add(turnId, turnId);

        // 0 tells CurrentTurnId observers that no turn is active.
        CurrentTurnId.Value = 0;

        // FromCoroutine defers running until Subscribe; AddTo stops it if this component is
        // destroyed.
        var coroutine = Observable.FromCoroutine(() => SynchronizeTurnCoroutine(turnId));
        coroutine.Subscribe().AddTo(this);
    }


    public void DebugTurnList<TSource>()
    {
        foreach(var turn in TurnList)
        {

        }
    }
}
