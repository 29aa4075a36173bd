/*
 * Drives a battle scene from setup to exit. PrepareBattle stores the Battle, prepares each
 * sub-manager and wires reactive subscriptions. A coroutine then syncs phases with the HeadQuarter
 * client, prepares the first wave, plays the fever animation and starts the battle. Results and
 * states come back through those subscriptions: a win or loss waits until the beaten party is dead
 * or ten seconds pass, then a teardown coroutine posts the result, plays an end animation and
 * switches controller. Room-scoped work shares one CompositeDisposable, and the first teardown
 * disposes it, so later teardown triggers do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using CodeStage.AntiCheat.Detectors;

/// <summary>
/// 戦闘演出における一連のゲーム進行を管理する
/// </summary>
public class BattleManager : SingletonMonoBehaviour<BattleManager>
{
    /// <summary>
    /// Assigned in the inspector, then overwritten by PrepareBattle and set to null by Teardown;
    /// Teardown and OnApplicationPause treat null as no battle in progress.
    /// </summary>
    [SerializeField]
    Battle battle;
    public Battle Battle { get { return battle; } }

    [SerializeField]
    BattleSettings battleSettings;
    public BattleSettings BattleSettings
    {
        get { return battleSettings; }
    }

    [SerializeField]
    BattleGameLayer gameLayer;
    public BattleGameLayer GameLayer
    {
        get { return gameLayer; }
    }

    [SerializeField]
    BattleUILayer uiLayer;
    public BattleUILayer UILayer
    {
        get { return this.uiLayer; }
    }

    [SerializeField]
    WaveManager waveManager;
    public WaveManager WaveManager
    {
        get { return waveManager; }
    }

    [SerializeField]
    TurnManager turnManager;
    public TurnManager TurnManager
    {
        get { return this.turnManager; }
    }

    [SerializeField]
    SphereManager sphereManager;
    public SphereManager SphereManager
    {
        get { return sphereManager; }
    }

    [SerializeField]
    GuardManager guardManager;
    public GuardManager GuardManager {
        get { return guardManager; }
    }

    [SerializeField]
    UnitManager unitManager;
    public UnitManager UnitManager
    {
        get { return unitManager; }
    }

    [SerializeField]
    ComboManager comboManager;
    public ComboManager ComboManager
    {
        get { return comboManager; }
    }

    [SerializeField]
    BattleTargetManager targetManager;
    public BattleTargetManager TargetManager
    {
        get { return targetManager; }
    }

    [SerializeField]
    StatusPopupManager statusPopupManager;
    public StatusPopupManager StatusPopupManager
    {
        get { return statusPopupManager; }
    }

    [SerializeField]
    BattleCameraManager battleCamera;
    public BattleCameraManager BattleCamera
    {
        get { return battleCamera; }
    }

    /// <summary>
    /// Read through the battle camera on every access, so it returns whatever source camera
    /// BattleCameraManager holds at call time.
    /// </summary>
    public Camera MainCamera
    {
        get { return battleCamera.SourceCamera; }
    }

    [SerializeField]
    UICamera uiCamera;
    public UICamera UICamera
    {
        get { return uiCamera; }
    }

    [SerializeField]
    HeadQuarter gameClient;
    public HeadQuarter Server
    {
        get { return gameClient; }
    }

    Action onTouch;

    [SerializeField]
    GameObject backgroundRoot;
    public GameObject BackgroundRoot
    {
        get { return backgroundRoot; }
    }

    /// <summary>
    /// Returns the GameObject of the first SpriteRenderer found under backgroundRoot; this lookup
    /// skips inactive children, unlike the one in PrepareBackground.
    /// </summary>
    public GameObject BackgroundObject
    {
        get { return backgroundRoot.GetComponentInChildren<SpriteRenderer>().gameObject; }
    }

    // マルチ関連
    CompositeDisposable inRoomDisposable = new CompositeDisposable();

    // 遷移先
    string nextControllerName = null;
    /// <summary>
    /// Filled by the result request callbacks and passed on by GoToNextPage; stays null when no
    /// callback sets it, as after a lost guild battle. A null nextControllerName makes GoToNextPage
    /// fall back to MyPageController.
    /// </summary>
    Dictionary<string, object> exitParameter = null;

    /// <summary>
    /// 後始末
    /// </summary>
    public void Teardown()
    {
        // The battle field is cleared as the last step, so a second call returns here and does
        // nothing.
        if (this.battle == null) { return; }

        // ルームを抜ける時に全てのイベント購読を破棄
        if (this.inRoomDisposable != null)
        {
            // Disposing first removes every room-scoped subscription, such as connection events,
            // the prepare coroutine and the host-retry wait, so the disconnect below no longer
            // reaches those handlers.
            this.inRoomDisposable.Dispose();
            this.inRoomDisposable = null;
        }

        // 切断
        // 同時に退室・切断
        PhotonManager.Instance.Disconnect();

        // 各マネージャ解放
        this.turnManager.Teardown();
        // Only these five managers get a Teardown call; sphereManager, guardManager and
        // statusPopupManager are not touched here.
        this.waveManager.Teardown();
        this.unitManager.Teardown();
        this.targetManager.Teardown();
        this.comboManager.Teardown();

        // バトル解放
        this.battle.Teardown();
        this.battle = null;
    }

    // ゲームオーバー時
    public void GameOver()
    {
        // Input and auto play are locked while the retry prompt is pending; OnRetryBattle unlocks
        // the menu and footer again. The ConfirmRetry state set below is watched by PrepareEvents,
        // which calls ConfirmGameOver once every hero is dead or ten seconds pass.
        UILayer.Footer.Lock();
        UILayer.BattleMenu.SetLock(true);
        Battle.Timer.SetAutoOff();

        // ゲームオーバー状態に変化
        Battle.SetBattleConfirmRetry();
    }

    /// <summary>
    /// Goes straight to the losing teardown without the continue prompt; a repeated call is
    /// absorbed by the guard in WrapTeardownEnumerator.
    /// </summary>
    public void Retire()
    {
        UILayer.BattleMenu.SetLock(true);
        this.TeardownWhenGameOverAsync();
    }

    public void ConfirmGameOver()
    {
        // チュートリアルはリトライしない
        if (Battle.IsTutorial)
        {
            return;
        }
        // With no continue allowed, the Lose result is picked up by the Lose subscription in
        // PrepareEvents, which runs TeardownWhenGameOverAsync.
        if (!Battle.CanContinue)
        {
            Battle.SetBattleResult(BattleResult.Lose);
            return;
        }
        // A multiplayer guest does not choose; it shows a waiting message until the host moves the
        // battle out of ConfirmRetry. The wait is tied to inRoomDisposable, so a teardown cancels
        // it.
        if (Battle.IsMulti && !Battle.IsMasterClient)
        {
            Observable.FromCoroutine(() => WaitHostRetry()).Subscribe().AddTo(inRoomDisposable);
        }
        else
        {
            // Example: with QuestContinueAmount 5 and a wallet of 3 the check below fails and the
            // battle is lost with no prompt; with a wallet of 5 the prompt appears showing 5 to
            // use and 5 owned.
            int walletCount = UserService.Instance.Player.Wallet.Count;
            // こんてにゅ～
            if (UserService.Instance.Player.Wallet.Count < Battle.QuestContinueAmount)
            {
                Battle.SetBattleResult(BattleResult.Lose);
                return;
            }

            string title = "体力回復";
            string message = string.Format("ルナストーンを{0}個使用して\n回復しますか？\n(現在の所持個数{1}個)", Battle.QuestContinueAmount, walletCount);

            // Declining the popup or a failed retry request both end in Lose; only a successful
            // response updates the wallet and retries.
            Popup
                .Instance
                .Confirm(message, title)
                .Done(() =>
                {
                    API.QuestRetryRequest request = new API.QuestRetryRequest();

                    request.QuestSessionId = Battle.QuestSessionId;
                    request.QuestId = Battle.QuestId;
                    request.GameType = (int)Battle.Type;

                    API.Requester
                        .StartWith(request)
                        .Done((res) =>
                        {
                            var response = (API.QuestRetryResponse)res;
                            // The wallet is refreshed from the response before retrying, so a
                            // later continue check reads the server's count.
                            UserService.Instance.UpdateFromResponse(response.Wallet);

                            RetryBattle();
                        })
                        .Fail(_ =>
                        {
                            Battle.SetBattleResult(BattleResult.Lose);
                        });
                })
                .Fail(() =>
                {
                    Battle.SetBattleResult(BattleResult.Lose);
                });
        }
    }

    /// <summary>
    /// Completes as soon as the state becomes anything other than ConfirmRetry, whichever way the
    /// host moved the battle on.
    /// </summary>
    IEnumerator WaitHostRetry()
    {
        UILayer.MultiMessage.Show("ホストがコンティニューするのを待っています");

        var waitEnumerator = this
            .Battle
            .State
            .Where(state => state != BattleState.ConfirmRetry)
            .Take(1)
            .ToYieldInstruction();

        yield return waitEnumerator;

        UILayer.MultiMessage.Hide();
   }

    // ゲームオーバー → リトライ
    public void RetryBattle()
    {
        // The retry goes through the game client; the local revival steps are in OnRetryBattle.
        gameClient.RetryBattle();
    }

    /// <summary>
    /// Hero revival finishes first; only then are the menu and footer unlocked and the wave
    /// restarted, so input stays blocked during revival.
    /// </summary>
    public void OnRetryBattle()
    {
        // リトライ時の処理
        this
            .UnitManager
            .ReviveHeros()
            .Subscribe(_ =>
            {
                // 撤退ボタンを復帰
                UILayer.BattleMenu.SetLock(false);
                UILayer.Footer.Unlock();

                // 再開
                TurnManager.RetryWave();
            });
    }

    // IEnumerator : ただいま通信中
    // coroutine to send data to server
    private IEnumerator RequestQuestResultCoroutine(BattleResult battleResult)
    {
        // 結果送信中~正常送信orエラー停止まで実行
        bool isClear = battleResult == BattleResult.Win;
        // Guild battles use a separate request; each observable fills exitParameter and user data
        // in its own callback.
        ObservableYieldInstruction<UniRx.Unit> requestEnumerator = null;
        if (Battle.Type == global::Battle.GameType.GuildBattle)
        {
            requestEnumerator = RequestGuildBattleResultAsObservable(battleResult).ToYieldInstruction();
        }
        else
        {
            requestEnumerator = RequestQuestResultAsObservable(battleResult).ToYieldInstruction();
        }
        yield return requestEnumerator;


        // On error the saved progress is kept; only a successful send reaches DeletePrefs.
        if (requestEnumerator.HasError)
        {
            yield break;
        }

        QuestProgressData.DeletePrefs();
    }

    /// <summary>
    /// Builds and sends the quest result. The Done callback always fills exitParameter for the next
    /// screen, but user data is only updated on a clear.
    /// </summary>
    IObservable<UniRx.Unit> RequestQuestResultAsObservable(BattleResult battleResult)
    {
        bool isClear = battleResult == BattleResult.Win;

        API.Requester requester = new API.Requester();

        requester.CanRetry = true;

        API.QuestResultRequest request = new API.QuestResultRequest();

        request.GameType = (int)Battle.Type;
        request.QuestSessionId = Battle.QuestSessionId;
        request.QuestId = Battle.QuestId;
        request.Cleared = isClear;
        request.MaxCombo = Battle.MeasurementStore.MaxComboCount;
        request.ChainCount = Battle.MeasurementStore.MaxChainCount;
        request.GuardSuccessCount = Battle.MeasurementStore.GuardSuccessCount;
        // Each secret code is boxed so the request receives a List of object.
        request.SecretCodes = Battle.SecretCodes
            .Select(code => (object)code)
            .ToList();

        request.ScoreData = Battle.MeasurementStore.ToHash();
        request.IsCheat = ObscuredCheatDetector.IsCheatDetected;
        request.Hash = Battle.ToValidateHash();

        // The companion id is only set when a companion exists; otherwise the field keeps its
        // default.
        if (Battle.Companion != null)
        {
            request.CompanionId = Battle.Companion.Id;
        }

        requester
            .Add(request)
            .Done((res) =>
            {
                var response = ((API.QuestResultResponse)res);
                // Computed before any of the user data updates below run.
                bool isFirstClear = !battle.Stage.UserStage.IsCleardAnyDifficulty;

                exitParameter = new Dictionary<string, object> {
                    { "paramType", MyPageController.ParamType.BattleResult },
                    { "questId", battle.QuestId },
                    { "response", response },
                    { "companion", battle.Companion },
                    { "gameType", battle.Type },
                    { "isMasterClient", battle.IsMasterClient },
                    { "isFirstClear", isFirstClear },
                    { "isClear", isClear },
                };

                // A loss or a host disconnect still gets exitParameter, with isClear false, but
                // skips every update below.
                if (!isClear)
                {
                    return;
                }

                UserService.Instance.SetQuestClearStatus(battle.QuestId, battle.IsMulti && battle.IsMasterClient);
                UserService.Instance.AddUnitsFromResponses(response.NewUnits);
                UserService.Instance.UpdateUnitsFromResponses(response.UpdatedUnits);
                UserService.Instance.UpdateItemsFromResponses(response.Items);
                UserService.Instance.UpdateStagesFromResponses(response.UpdatedStages);

                // Only drops that carry a RegaliaDetail are passed on; null details are filtered
                // out.
                var regalias = response
                    .DropItems
                    .Select(item => item.RegaliaDetail)
                    .Where(item => item != null)
                    .ToList();

                UserService.Instance.UpdateRegaliaFromResponse(regalias);

                // チャプター情報更新
                Area currentArea = UserService.Instance.AreaMap[response.AreaId];

                // ①達成率加算
                currentArea.AchievementPercent = response.AchievementPersent;

                //②クエストクリア報酬の配布面完了・未完了取得
                if (response.AchievedAreaClearBonusIds != null)
                {
                    // Ids are converted to int one by one; when the list is null the area keeps
                    // its previous ids.
                    var ids = response.AchievedAreaClearBonusIds.ConvertAll(value => (int)value);
                    currentArea.AchievedAreaClearBonusIds = ids;
                }

                // 未開放ステージがあれば登録
                if (response.NextStage != null)
                {
                    // NextStage, NextArea and NextChapter are each added only when present, so a
                    // clear that unlocks nothing adds nothing.
                    UserService.Instance.AddStage(response.NextStage);
                }

                if (response.NextArea != null)
                {
                    UserService.Instance.AddArea(response.NextArea);
                }

                if (response.NextChapter != null)
                {
                    UserService.Instance.AddChapter(response.NextChapter);
                }
            });

        return requester.StartAsObservable();
    }

    /// <summary>
    /// Guild variant: response.Updates is applied on every result, while a loss only sets
    /// GuildBattleController as the next controller and leaves exitParameter as it was.
    /// </summary>
    IObservable<UniRx.Unit> RequestGuildBattleResultAsObservable(BattleResult battleResult)
    {
        bool isClear = battleResult == BattleResult.Win;

        API.Requester requester = new API.Requester();

        requester.CanRetry = true;

        API.BattleResultRequest request = new API.BattleResultRequest();
        request.GameType = (int)Battle.Type;
        request.QuestSessionId = Battle.QuestSessionId;
        request.Cleared = isClear;
        request.MaxCombo = Battle.MeasurementStore.MaxComboCount;
        request.ChainCount = Battle.MeasurementStore.MaxChainCount;
        request.GuardSuccessCount = Battle.MeasurementStore.GuardSuccessCount;

        request.ScoreData = Battle.MeasurementStore.ToHash();
        request.IsCheat = ObscuredCheatDetector.IsCheatDetected;
        request.Hash = Battle.ToValidateHash();

        requester
            .AddRequest<API.BattleResultResponse>(request)
            .Subscribe(response =>
            {
                UserService.Instance.UpdateFromResponse(response.Updates);

                if (!isClear)
                {
                    nextControllerName = "GuildBattleController";
                    return;
                }

                UserService.Instance.UpdateUnitsFromResponses(response.UpdatedUnits);
                UserService.Instance.UpdateItemsFromResponses(response.Items);
                var questData = Battle.QuestProgressData as GuildBattleProgressData;

                // A win leaves nextControllerName unset, so GoToNextPage falls back to
                // MyPageController with these guild result parameters.
                exitParameter = new Dictionary<string, object>()
                {
                    { "paramType", MyPageController.ParamType.GuildBattleResult },
                    { "response", response },
                    { "baseId", questData.BaseId },
                    { "difficultId", questData.DifficultId},
                };
            });

        return requester.StartAsObservable();
    }
    // end request result


    IObservable<UniRx.Unit> RequestQuestResultAsync(BattleResult result)
    {
        // Wraps the coroutine as an observable so the teardown coroutines can yield on the whole
        // send step.
        return Observable.FromCoroutine(() => RequestQuestResultCoroutine(result));
    }

    // Each wave cleared
    public void NextWaveOrFinish()
    {
        // Input is locked before the Win result, which the win subscription in PrepareEvents uses
        // to start the clear sequence.
        if (Battle.IsLastBattle)
        {
            UILayer.Footer.Lock();
            UILayer.BattleMenu.SetLock(true);

            Battle.SetBattleResult(BattleResult.Win);
        }
        else
        {
            // HeadQuarter.StartBatleクライアントから次のWaveに行くことを通知
            // onMoveNextWave:次のWaveに進む
            gameClient.MoveNextWave();
        }
    }

    // Prepare for start battle. onstarting battle only
    // バトルの始まり、最初だけ実行。残りは「次WAVEに進む」で行う
    public void PrepareBattle(Battle battle)
    {
        // Must run before anything else here: the properties read through battle, and
        // PrepareEvents subscribes to its Result and State.
        this.battle = battle;

        // ゲームの進行程度を読み込み
        Battle.LoadProgressData();

        // Perpare for start battle common
        // 次のWAVEに進む用
        gameClient.Prepare(this);
        // The game client is prepared with this manager first; the sub-managers follow, then
        // events, background and UI, all reading the battle stored above.
        unitManager.Prepare();
        turnManager.Prepare();
        sphereManager.Prepare();
        waveManager.Prepare();
        targetManager.Prepare();
        statusPopupManager.Prepare();
        comboManager.Prepare();

        PrepareEvents();
        PrepareBackground();
        PrepareUI();

        // The rest runs as a coroutine tied to inRoomDisposable, so a teardown stops it.
        Observable.FromCoroutine(() => PrepareBattleCoroutine()).Subscribe().AddTo(inRoomDisposable);
    }

    /// <summary>
    /// Waits for the PrepareBattle, PrepareWave and Ready sync phases in turn, with wave setup
    /// between them, while the loading screen covers the whole sync.
    /// </summary>
    IEnumerator PrepareBattleCoroutine()
    {
        // ルームを抜けたら速やかに終了
        if (inRoomDisposable.IsDisposed)
        {
            yield break;
        }

        // An invalid host player sends the battle straight to the disconnect teardown.
        if (!Battle.HostPlayer.IsValid())
        {
            TeardownWhenDisconnectedAsync();
            yield break;
        }

        // 戦闘準備ができた/戦闘が始まるのを 待機
        LoadingManager.Instance.Show(LoadingType.Scene);

        yield return gameClient.SyncReadyAsObservable(HeadQuarter.Phase.PrepareBattle).ToYieldInstruction();

        WaveManager.PrepareFirstWave();

        yield return gameClient.SyncReadyAsObservable(HeadQuarter.Phase.PrepareWave).ToYieldInstruction();

        yield return WaveManager.PrepareWaveAsObservable(this.Battle.WaveIndex).ToYieldInstruction();

        yield return gameClient.SyncReadyAsObservable(HeadQuarter.Phase.Ready).ToYieldInstruction();

        // バトル開始準備ができた
        LoadingManager.Instance.Hide();

        // フィーヴァーアニメ
        yield return PlayFeverAnimation().ToYieldInstruction();

        // bgmをここで鳴らす
        AudioClip bgmClip = ResourceService.Instance.Load<AudioClip>(Battle.Stage.BattleBgmAssetPath);
        // The fever animation stops the BGM, so the stage BGM is loaded and started only after the
        // fever has finished.
        AudioService.Instance.SetBGM(bgmClip);
        AudioService.Instance.PlayBGM();

        // チュートリアル開始
        if (Battle.IsTutorial)
        {
            PlayTutorial();
        }

        Battle.ApplyConfigration();

        // 戦闘開始
        this.Battle.Start();

        // After Start, a party may already be lost. A lost monster party advances or finishes; a
        // lost hero party resets the monster root to the origin and goes to game over. Otherwise
        // play moves to the next field.
        if (Battle.MonsterParty.IsLosed) {
            NextWaveOrFinish ();
        }
        else if (Battle.HeroParty.IsLosed) {
            // 味方が全滅していたら
            GameLayer.MonsterRootTransform.localPosition = Vector3.zero;

            this.GameOver();
        }
        else {
            WaveManager.PlayMoveNextField();
        }
    }

    /// <summary>
    /// These subscriptions are bound to this component, not to inRoomDisposable, so a teardown does
    /// not remove them.
    /// </summary>
    void PrepareEvents()
    {
        // Wave 0 is set up by PrepareBattleCoroutine, so only later waves pass the filter; each
        // waits for the monsters to die or the timeout, then prepares that wave and moves the
        // field.
        gameClient
            .OnMoveNextWaveAsObservable()
            .Where(waveIndex => waveIndex > 0)
            .SelectMany(_ => WaitDestroyUnitAsObservable(UnitType.Monster), (lhs, rhs) => lhs)
            .SelectMany(waveIndex => waveManager.PrepareWaveAsObservable(waveIndex))
            .Subscribe(_ =>
            {
                WaveManager.PlayMoveNextField();
            })
            .AddTo(this);

        // 勝利時。戦闘完了した場合
        this
            .Battle
            .Result
            .Where(result => result == BattleResult.Win)
            .SelectMany(_ => gameClient.SynchronizeSecretCodeAsync())
            .SelectMany(_ => WaitDestroyUnitAsObservable(UnitType.Monster))
            .Subscribe(_ =>
            {
                // Reached only after the secret codes are synchronised and the monsters are dead
                // or the timeout has passed.
                TeardownWhenClearAsync();
            })
            .AddTo(this);

        // チュートリアル時はここの判定はスルー
        if (!this.Battle.IsTutorial)
        {
            // ゲームオーバー時のリトライ確認
            this
                .Battle
                .State
                .Where(state => state == BattleState.ConfirmRetry)
                .SelectMany(_ => WaitDestroyUnitAsObservable(UnitType.Hero))
                .Subscribe(_ =>
                {
                    // Waits for every hero to be dead or the ten-second timeout before asking
                    // about a continue.
                    ConfirmGameOver();
                })
                .AddTo(this);

            // 敗北時。ゲームオーバーからの撤退ボタンの場合
            this
                .Battle
                .Result
                .Where(result => result == BattleResult.Lose)
                .SelectMany(_ => WaitDestroyUnitAsObservable(UnitType.Hero))
                .Subscribe(_ =>
                {
                    // Tutorials subscribe to neither this nor the retry check, so they never reach
                    // these teardown paths.
                    TeardownWhenGameOverAsync();
                })
                .AddTo(this);
        }

        // マルチ時の接続状態
        if (this.Battle.IsMulti)
        {
            PrepareMultiEvent();
        }
    }

    /// <summary>
    /// Every handler here is bound to inRoomDisposable and stops once a teardown starts.
    /// </summary>
    void PrepareMultiEvent()
    {
        PhotonManager
            .Instance
            .OnConnectionFailAsObservable()
            .Subscribe(_ =>
            {
                TeardownWhenDisconnectedAsync();
            })
            .AddTo(inRoomDisposable);

        PhotonManager
            .Instance
            .OnPlayerDisconnectedAsObservable()
            .Subscribe(photonPlayer =>
            {
                BattlePlayer battlePlayer = this.Battle.FindBattlePlayer(photonPlayer);

                // Losing the master ends the battle here; any other departing player is only
                // removed from the battle.
                if (battlePlayer.isMasterClient)
                {
                    TeardownWhenDisconnectedAsync();
                }
                else
                {
                    this.Battle.DisconnectPlayer(battlePlayer);
                }
            })
            .AddTo(inRoomDisposable);

        // マスタ以外に対する通信管理処理
        if(!Battle.IsMasterClient)
        {
            // Only non-master clients treat leaving the room as a disconnect.
            PhotonManager
                .Instance
                .OnLeftRoomAsObservable()
                .Subscribe(_ =>
                {
                    TeardownWhenDisconnectedAsync();
                })
                .AddTo(inRoomDisposable);
        }
    }

    /// <summary>
    /// Polls each frame until every assigned unit of the party is dead; Amb keeps whichever source
    /// emits first, so the wait ends after ten seconds at the latest. An empty party passes All at
    /// once. Publish and RefCount share one poll among concurrent subscribers.
    /// </summary>
    IObservable<UniRx.Unit> WaitDestroyUnitAsObservable(UnitType type)
    {
        return this
            .UpdateAsObservable()
            .Where(_ =>
            {
                return Battle.PartyByType(type).AssignedUnits.All(unit => unit.IsDead);
            })
            .Take(1)
            .Amb(Observable.Timer(TimeSpan.FromSeconds(10)).AsUnitObservable())
            .Publish().RefCount();
    }

    /// <summary>
    /// Living heroes play their victory animation and are locked. The clear voice starts 0.5
    /// seconds after the BGM stops, and is skipped in tutorials or when none is set.
    /// </summary>
    IObservable<UniRx.Unit> PlayQuestClearAnimationAsync()
    {
        foreach (var actor in UnitManager.HeroParty.LiveUnits)
        {
            actor.Animation.Victory();
            actor.Animation.Lock();
        }

        // ここでBGMを止める
        AudioService.Instance.StopBGM();
        if (!TutorialService.Instance.IsTutorial() && Battle.Configuration.ClearVoice != null)
        {
            // BGM停止して数秒遅延して処理いれてみる(ファンファーレはなが～い)
            Observable.Timer(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                AudioService.Instance.PlayVoice(Battle.Configuration.ClearVoice);
            }).AddTo(this);
        }
        GameObject timeLimitPrefab = null;
        if (Battle.Type == global::Battle.GameType.GuildBattle)
        {
            // ギルドバトルのリザルト
            timeLimitPrefab = Resources.Load<GameObject>("Battle/Prefabs/UI/BattleClear");
        }
        else
        {
            timeLimitPrefab = Resources.Load<GameObject>("Battle/Prefabs/UI/questClear");
        }
        // The result panel is attached under the scene object named L4. Emissions while the stamp
        // selector is shown are dropped; the first one after that ends the animation and tears
        // down the model.
        var timeLimit = NGUITools.AddChild(GameObject.Find("L4"), timeLimitPrefab);
        var model = timeLimit.GetComponent<QuestClearModel>();

        return model
            .PlayAsync()
            .Where(_ => !UILayer.IsStampSelectVisible)
            .Take(1)
            .ForEachAsync(clearModel =>
            {
                clearModel.Teardown();
            });
    }

    /// <summary>
    /// Both conversions use the WorldToCameraPoint extension, passing the UI and main cameras in
    /// opposite roles.
    /// </summary>
    public Vector3 ToUICameraPosition(Vector3 position)
    {
        return uiCamera.cachedCamera.WorldToCameraPoint(position, MainCamera);
    }

    public Vector3 ToMainCameraPosition(Vector3 position)
    {
        return MainCamera.WorldToCameraPoint(position, uiCamera.cachedCamera);
    }

    /// <summary>
    /// The one stage sprite is put on every SpriteRenderer under the root, inactive ones included.
    /// </summary>
    void PrepareBackground()
    {
        Sprite background = this.Battle.Stage.LoadBackgroundSprite();
        SpriteRenderer[] renderers = backgroundRoot.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.sprite = background;
        }
    }

    /// <summary>
    /// The menu works only in non-tutorial solo battles. ThrottleFirst drops clicks within 0.5
    /// seconds of an accepted one, and the back key opens the same menu.
    /// </summary>
    void PrepareUI()
    {
        UILayer.Prepare();

        if (!this.Battle.IsTutorial && this.Battle.IsSolo)
        {
            UILayer.Header.MenuButton
                .OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    this.OnClickMenu();
                })
                .AddTo(this);

            BackKeyService.Instance.AddHandler(this.OnClickMenu);
        }
        else
        {
            UILayer.Header.MenuButton.isEnabled = false;
        }
    }

    void OnClickMenu()
    {
        // Menu requests are ignored unless the battle is running; status popups are hidden before
        // the menu appears.
        if (!this.Battle.IsBattleRunning)
        {
            return;
        }

        // HPゲージを隠す
        this.StatusPopupManager.HideStatus();

        // バトルメニューを表示
        UILayer.BattleMenu.Show();
    }

    public void GoToNextPage()
    {
        // The timer is resumed and any loading screen force-hidden before leaving the battle.
        Battle.Timer.Resume();

        LoadingManager.Instance.HideForce();

        if (this.Battle.IsTutorial)
        {
            // チュートリアルの場合は次のコントローラーへ
            ProgressTutorialStep(exitParameter);
        }
        else
        {
            // Tutorials hand exitParameter to the tutorial callback instead. Here a null or empty
            // name falls back to MyPageController, and the loading screen stays up until the
            // switch completes.
            if (string.IsNullOrEmpty( nextControllerName ) )
            {
                nextControllerName = "MyPageController";
            }

            // リザルトないし、マイページへ
            LoadingManager.Instance.Show(LoadingType.Scene);

            AppController.SwitchAndUnloadController(
                nextControllerName,
                this.exitParameter,
                _ =>
                {
                    LoadingManager.Instance.Hide();
                });
        }
    }

    /// <summary>
    /// チュートリアル再生
    /// </summary>
    void PlayTutorial()
    {
        // Only the Quest1 and Quest2 steps have a tutorial script; any other step runs nothing.
        // The script runs as a coroutine on this component.
        TutorialBattleBase code = null;
        switch (TutorialService.Instance.step)
        {
            case TutorialStep.Quest1:
                code = new TutorialBattle1(this);
                break;

            case TutorialStep.Quest2:
                code = new TutorialBattle2(this);
                break;

            default:
                break;
        }

        if (code != null)
        {
            StartCoroutine(code.Run());
        }
    }

    /// <summary>
    /// Emits one Unit at once when the fever is skipped: the first tutorial quest, IsSkipFever or
    /// no fever mode. Otherwise the fever is created under layer4, and when it completes or errors
    /// it is deactivated and destroyed, and unused assets are released.
    /// </summary>
    IObservable<UniRx.Unit> PlayFeverAnimation()
    {
        // AUTO用（負荷軽減用）
        if (Battle.IsTutorial && Battle.QuestId == TutorialService.FirstTutorialQuestId)
        {
            return Observable.Return(UniRx.Unit.Default);
        }
        if (Battle.IsSkipFever)
        {
            return Observable.Return(UniRx.Unit.Default);
        }

        Fever.Mode mode = Battle.QuestProgressData.FeverMode;
        if (mode == Fever.Mode.None)
        {
            return Observable.Return(UniRx.Unit.Default);
        }

        GameObject layer4 = this.UILayer.layer4.gameObject;
        Fever fever = Fever.Create(mode, this.UILayer.layer4);

        // bgmをここで止める
        AudioService.Instance.StopBGM();

        // 終了時には削除
        return fever.
            PlayAsObserveble(mode)
            .DoOnTerminate(() =>
            {
                fever.SetActive(false);
                GameObject.Destroy(fever.gameObject);

                // フィーバーアニメーションで読み込まれているアニメーションなどを解放する
                Resources.UnloadUnusedAssets();
            });
    }

    /// <summary>
    /// 次のチュートリアル進行コードへ現在の進行状況と共に設定/タスクを流す
    /// </summary>
    /// <param name="exitParameter"></param>
    public void ProgressTutorialStep(Dictionary<string, object> exitParameter)
    {
        // Does nothing when no tutorial callback is set.
        if (this.Battle.QuestProgressData.onTutorialNext == null)
		{
			return;
		}
		this.Battle.QuestProgressData.onTutorialNext (exitParameter);
    }

    /// <summary>
    /// Only a running, non-tutorial, non-multiplayer battle reacts; coming back from the background
    /// opens the battle menu, as the menu button would.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (this.Battle == null)
        {
            return;
        }

        if (!this.Battle.IsBattleRunning)
        {
            return;
        }

        if (this.Battle.IsTutorial)
        {
            return;
        }

        if (this.Battle.IsMulti)
        {
            return;
        }

        // 復帰
        if (!isPause)
        {
            OnClickMenu();
        }
    }

    /// <summary>
    /// クリア後、リザルト遷移に必要な情報を送る
    /// </summary>
    void TeardownWhenClearAsync()
    {
        WrapTeardownEnumerator(() => TeardownWhenClearCoroutine());
    }

    /// <summary>
    /// The result is sent before the clear animation; its callback fills exitParameter, which
    /// GoToNextPage then uses.
    /// </summary>
    IEnumerator TeardownWhenClearCoroutine()
    {
        yield return RequestQuestResultAsync(BattleResult.Win).ToYieldInstruction();

        yield return PlayQuestClearAnimationAsync().ToYieldInstruction();

        this.GoToNextPage();
    }

    void TeardownWhenGameOverAsync()
    {
        WrapTeardownEnumerator(() => TeardownWhenGameOverCoroutine());
    }

    /// <summary>
    /// Same order as a clear: post the Lose result, play the game-over animation, then leave.
    /// </summary>
    IEnumerator TeardownWhenGameOverCoroutine()
    {
        yield return this.RequestQuestResultAsync(BattleResult.Lose).ToYieldInstruction();
        yield return this.UILayer.PlayGameOverAsync().ToYieldInstruction();

        this.GoToNextPage();
    }

    void TeardownWhenDisconnectedAsync()
    {
        WrapTeardownEnumerator(() => TeardownWhenDisconnectedCoroutine());
    }

    /// <summary>
    /// The master sends no result: after the message closes the app restarts. A non-master posts
    /// DisconnectedFromHost first, which for a quest builds exitParameter with isClear false, then
    /// leaves once the message closes.
    /// </summary>
    IEnumerator TeardownWhenDisconnectedCoroutine()
    {
        if (this.Battle.IsMasterClient)
        {
            string message = "通信が切断されました。";

            Popup
                .Instance
                .Message(message)
                .Done(() =>
                {
                    Initializer.RestartApplication();
                });
        }
        else
        {
            yield return RequestQuestResultAsync(BattleResult.DisconnectedFromHost).ToYieldInstruction();

            string message = "ホストから切断されました";

            Popup
                .Instance
                .Message(message)
                .Done(() =>
                {
                    this.GoToNextPage();
                });
        }
    }

    /// <summary>
    /// The IsDisposed check lets only the first teardown request through. Disposing stops the room
    /// subscriptions and the prepare coroutine, and Battle.Finish ends the battle. The teardown
    /// coroutine is not added to inRoomDisposable, so the disposal does not stop it.
    /// </summary>
    void WrapTeardownEnumerator(Func<IEnumerator> teardownCoroutine)
    {
        if (inRoomDisposable.IsDisposed)
        {
            return;
        }

        // ルームを抜ける時に全てのイベント購読を破棄
        inRoomDisposable.Dispose();

        this.Battle.Finish();

        Observable
            .FromCoroutine(teardownCoroutine)
            .Subscribe();
    }
}
