/*
 * Runs the change from one battle wave to the next. It spawns each wave's monsters and turn order
 * and syncs the wave phase and index to the Photon room. It then scrolls the field while a boss or
 * wave-count animation plays, and only when both resolve does it apply entry effects, sync the
 * Ready phase and start turns. Async steps are joined with Promise/Deferred, UniRx observables and
 * coroutines, and iTween completions resolve Deferreds through OnFinishFieldMove. Units, footer
 * and battle menu are locked during the change and unlocked only by the completion handlers, so
 * those handlers must run for input to return.
 */
using System;
using System.Linq;
using Promises;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaveManager : BattleMonoBehaviour
{
    /// <summary>
    /// Wave-count UI, created on the first non-boss transition and reused for later ones.
    /// </summary>
    private WaveCountModel waveCountModel;

    public WaveManager()
    {
    }

    public Wave CurrentWave
    {
        get { return this.Battle.CurrentWave; }
    }

    public void Prepare()
    {
    }

    public void Teardown()
    {
    }

    private IObservable<UniRx.Unit> SyncWavePhase(WavePhase phase)
    {
        // Packs wave and phase into one integer as index*10+phase; wave 2 with a phase value of 3
        // gives 23. Codes stay distinct per wave only while phase values are below 10.
        int number = Battle.WaveIndex * 10 + (int)phase;
        // Callers wait on this observable, which holds this client until the room property sync
        // for the phase completes.
        IObservable<UniRx.Unit> obs = PhotonPropertyUtil.SyncCustomProperty(BattleRoomProperty.WavePhase, number);

        return obs;
    }

    public void PrepareFirstWave()
    {
        // Only heroes are spawned here; monsters and their turn-order nav come per wave from
        // PrepareWaveCoroutine.
        this.UnitManager.SpawnHeroParty(this.Battle.HeroParty);
        this.TurnManager.SpawnTurnOrderNav(UnitType.Hero, this.Battle.HeroParty);
    }

    public IObservable<UniRx.Unit> PrepareWaveAsObservable(int waveIndex)
    {
        // FromCoroutine is cold, so the coroutine starts only when the observable is subscribed.
        return Observable.FromCoroutine(() => PrepareWaveCoroutine(waveIndex));
    }

    private IEnumerator PrepareWaveCoroutine(int waveIndex)
    {
        // Clears the previous wave's units and turn order before the new party is spawned, so old
        // and new do not coexist.
        this.TeardownWave();

        // Battle sets up this wave before its monster party is read from UnitStore and spawned.
        this.Battle.PrepareWave(waveIndex);

        BattleParty monsterParty = this.Battle.UnitStore.MonsterParty;
        this.UnitManager.SpawnMonsterParty(monsterParty);
        this.TurnManager.PrepareTurnOrder(waveIndex);
        this.TurnManager.SpawnTurnOrderNav(UnitType.Monster,
            monsterParty);
        // The SpawnUnit phase sync completes first, then the wave index sync, and progress is
        // saved only after both.
        yield return SyncWavePhase(WavePhase.SpawnUnit).StartAsCoroutine();
        yield return PhotonPropertyUtil.SyncCustomProperty(BattleRoomProperty.WaveIndex, waveIndex).StartAsCoroutine();
        this.Battle.SaveProgressData();
    }

    public void TeardownWave()
    {
        this.TurnManager.TeardownTurnOrderWave();
        this.UnitManager.TeardownWave();
    }

    /// <description>
    /// シークエンス
    /// 1. 前のwaveのステージを後ろへスクロール
    /// 2. 前のwaveのユニットを後ろへスクロール
    /// 3. 次のwaveのステージを前へスクロール
    /// 4. 次のwaveのユニットを前へスクロール
    /// </description>
    public void PlayMoveNextField()
    {
        // The field scroll and either the boss or wave-count animation run together;
        // StartWaveCoroutine begins only once every task resolves.
        var tasks = new List<Promise>
        {
            MoveNextField(),
        };
        if (Battle.CurrentWave.Type == WaveType.BOSS)
        {
            tasks.Add(PlayBossAnimation());
        }
        else
        {
            tasks.Add(PlayWaveCountAnimation());
        }
        Deferred.When(tasks).Done(() => StartCoroutine(StartWaveCoroutine()));
    }

    private IEnumerator StartWaveCoroutine()
    {
        // Entry effects and story run only when the index has moved past WaveStartIndex, which is
        // set to the current index below, so the same wave does not get them twice. Index 0
        // reaches this branch only if WaveStartIndex is below zero, and then gets the realm bonus
        // instead of the move-wave effect.
        if (Battle.WaveIndex > Battle.WaveStartIndex)
        {
            if (Battle.WaveIndex == 0)
            {
                yield return ApplyRealmBonus();
            }
            else 
            {
                yield return ApplyMoveWaveAbilityEffect();
            }

            // このWaveにbefore_storyがあったら再生する
            if (Battle.CurrentWave.BeforeStory != null)
            {
                // The story plays at normal time scale with the menu locked; the timer resumes
                // once it ends.
                Battle.Timer.SetTimeScale(1f);
                UILayer.BattleMenu.SetLock(true);
                yield return SingletonMonoBehaviour<MessageWindowService>.Instance
                    .Play(Battle.CurrentWave.BeforeStory, MessageWindowPosition.Bottom).ToYieldInstruction();
                UILayer.BattleMenu.SetLock(false);
                Battle.Timer.Resume();
            }
        }
        
        // Recording the start index before saving marks this wave's entry steps as done in the
        // saved progress.
        Battle.WaveStartIndex = Battle.WaveIndex;
        Battle.SaveProgressData();

        // Wave番号表示
        UILayer.header.SetWaveNumber(this.Battle.CurrentWaveCount, this.Battle.TotalWaveCount);

        // 別unityのクライアントもここで待たせる
        yield return SyncWavePhase(WavePhase.Ready).ToYieldInstruction();

        // Turns start only after the Ready phase sync has completed.
        this.TurnManager.StartWave();
    }

    /// <summary>
    /// レルムボーナスをかける
    /// </summary>
    private IEnumerator ApplyRealmBonus()
    {
        // チュートリアルなら省略
        if (Battle.IsTutorial)
            yield break;

        yield return HeadQuarter.ApplyRealmBonusAsync().ToYieldInstruction();
    }

    private IEnumerator ApplyMoveWaveAbilityEffect()
    {
        yield return HeadQuarter.ApplyMoveWaveAbilityEffectAsync().ToYieldInstruction();
    }

    private Promise MoveNextField()
    {
        // Locked here and unlocked only in the promise callback below, once every tween has
        // finished.
        this.UnitManager.Lock();
        this.UnitManager.InitializeUnitMotion();
        this.UILayer.Footer.Lock();

        // The monster root starts at the enemy offset in this object's space and tweens to world
        // origin together with the backgrounds.
        Vector3 enemyPoint = new Vector3(Battle.EnemyOffset, 1f, 0f);
        Transform trans = GameLayer.MonsterRootTransform;
        trans.position = this.transform.TransformPoint(enemyPoint);

        // Backgrounds sit one width apart and all shift left by moveOffset. Without a field change
        // the new one starts at x 1164 and moves 1164 in 0.8 s; with one, the middle starts at
        // 1164 and the new one at 2328, and all move 2328 in 1.6 s, so the new background ends at
        // x 0 in both cases.
        float backgroundWidth = 1164f;
        float moveOffset = backgroundWidth;
        float backgroundMoveSeconds = 0.8f;

        List<GameObject> backgrounds = new List<GameObject>();

        // 古い背景
        GameObject oldBackground = this.BattleManager.BackgroundObject;
        backgrounds.Add(oldBackground);

        Sprite sprite = this.BattleManager.Battle.Stage.LoadBackgroundSprite();

        // フィールド変更時の中間背景
        GameObject middleBackground = null;
        if (this.Battle.DoesFieldChange)
        {
            middleBackground = this.ShowBackground(backgroundWidth, sprite);
            backgrounds.Add(middleBackground);
            moveOffset += backgroundWidth;
            // Doubling the time keeps the scroll speed equal when the distance doubles.
            backgroundMoveSeconds += backgroundMoveSeconds;
        }

        // 新しい背景
        backgrounds.Add(this.ShowBackground(moveOffset, sprite));

        var doneSignals = new List<Deferred>();

        foreach (var background in backgrounds)
        {
            // Each tween gets its own Deferred, passed as oncompleteparams so OnFinishFieldMove
            // resolves it when that tween ends.
            Deferred deferred = new Deferred();
            Vector3 localPosition = background.transform.localPosition;
            Vector3 toLocalPosition = new Vector3(localPosition.x - moveOffset, localPosition.y, localPosition.z);

            iTween.MoveTo(background, iTween.Hash(
                "position", toLocalPosition,
                "isLocal", true,
                "time", backgroundMoveSeconds,
                "easetype", "easeInOutSine",
                "oncomplete", "OnFinishFieldMove",
                "oncompletetarget", this.gameObject,
                "oncompleteparams", deferred
            ));
            doneSignals.Add(deferred);
        }

        Deferred enemyDeferred = new Deferred();
        iTween.MoveTo(trans.gameObject, iTween.Hash(
            "position", new Vector3(0, 0, 0),
            "time", backgroundMoveSeconds,
            "easetype", "easeInOutSine",
            "oncomplete", "OnFinishFieldMove",
            "oncompletetarget", this.gameObject,
            "oncompleteparams", enemyDeferred
        ));
        doneSignals.Add(enemyDeferred);

        // Resolves only when the background and monster tweens have all finished; the callback
        // then destroys the old and middle backgrounds, idles live units and unlocks input.
        Promise promise = Deferred.When(doneSignals.ToArray());
        promise.Done(() =>
        {
            GameObject.Destroy(oldBackground.gameObject);
            if (middleBackground != null)
            {
                GameObject.Destroy(middleBackground);
            }

            foreach (var unitActor in this.UnitManager.HeroParty.LiveUnits)
            {
                unitActor.Animation.Idle();
            }
            foreach (var unitActor in this.UnitManager.MonsterParty.LiveUnits)
            {
                unitActor.Animation.Idle();
            }

            this.UnitManager.UnLock();
            this.UILayer.Footer.Unlock();
        });

        SoundEffect.PlaySE(AudioService.Instance, SoundEffect.Key.FootStepA);

        // The start voice plays only on the first wave outside the tutorial, half a second after
        // the scroll begins; AddTo ends the timer if this object is destroyed first.
        if( Battle.CurrentWaveCount == 1 &&
            !TutorialService.Instance.IsTutorial() &&
            Battle.Configuration.StartVoice != null
        )
        {
            Observable.Timer(TimeSpan.FromSeconds(0.5) )
                .Subscribe( _ => AudioService.Instance.PlayVoice(Battle.Configuration.StartVoice) ).AddTo(this);
        }

        return promise;
    }

    /**
     * 背景などのフィールド移動に伴って呼び出されるイベント
     * 
     */
    private void OnFinishFieldMove(Deferred deferred)
    {
        // iTween calls this by name on this GameObject, so renaming it leaves every field tween's
        // Deferred unresolved and the scroll promise never completes.
        deferred.Resolve();
    }

    public GameObject ShowBackground(float offset, Sprite sprite)
    {
        // The new renderer gets its own copy of the current background's material, so changes to
        // it leave the old one's material alone.
        SpriteRenderer oldBackgroundRenderer = this.BattleManager.BackgroundObject.GetComponent<SpriteRenderer>();

        var backGroundObj = new GameObject();
        SpriteRenderer renderer = backGroundObj.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        renderer.sortingLayerName = "Back";
        renderer.material = new Material(oldBackgroundRenderer.sharedMaterial);

        backGroundObj.transform.parent = this.BattleManager.BackgroundRoot.transform;
        // The offset is along local x, which is how MoveNextField lines up the middle and new
        // backgrounds to the right of the old one.
        backGroundObj.transform.localPosition = new Vector3(offset, 0, 0);
        backGroundObj.transform.localScale = new Vector3(114, 114, 114);
        backGroundObj.name = "Background";

        return backGroundObj;
    }

    private Promise MoveUnits()
    {
        var promise = new Deferred();

        return promise.Promise();
    }

    private Promise PlayBossAnimation()
    {
        // Resolved only in FunctionPlayEnd, after the overlay hides, the menu unlocks and boss BGM
        // starts; until then the overlay and menu lock stay on.
        var promise = new Deferred();

        var bossEffectPrefab = SingletonMonoBehaviour<ResourceService>.Instance.Load<GameObject>("Commons/Animation/Ss/boss/Prefab/boss_effect");
        var bossEffect = GameObject.Instantiate(bossEffectPrefab);
        bossEffect.transform.SetParent(GameObject.Find("EffectCamera").transform);
        bossEffect.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        bossEffect.transform.localPosition = Vector3.zero;
        bossEffect.layer = LayerMask.NameToLayer("Particle");

        var ssPartsRoot = bossEffect.GetComponent<Script_SpriteStudio_Root>();
        UILayer.BattleMenu.SetLock(true);
        ssPartsRoot.FunctionPlayEnd = delegate (Script_SpriteStudio_Root _, GameObject __)
        {
            InvisibleOverlay.Instance.Hide();
            UILayer.BattleMenu.SetLock(false);
            var clip = SingletonMonoBehaviour<ResourceService>.Instance.Load<AudioClip>(Battle.Stage.BossBgmAssetPath);
            SingletonMonoBehaviour<AudioService>.Instance.SetBGM(clip);
            SingletonMonoBehaviour<AudioService>.Instance.PlayBGM();
            promise.Resolve();
            return false;
        };

        // Playback starts on the effect's second update frame, and First ends the subscription
        // after that single call.
        bossEffect.UpdateAsObservable().DelayFrame(1).First().Subscribe(_ => 
            ssPartsRoot.AnimationPlay(0,1,-1,0,Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        // Normal BGM stops and the boss SE plays at once, while the animation itself starts a
        // frame later.
        SingletonMonoBehaviour<AudioService>.Instance.StopBGM();
        SoundEffect.PlaySE(SingletonMonoBehaviour<AudioService>.Instance, SoundEffect.Key.BossSE);
        InvisibleOverlay.Instance.Show();

        return promise;
    }

    private Promise PlayWaveCountAnimation()
    {
        // The menu stays locked through the half-second delay and the count animation, and is
        // unlocked just before the promise resolves.
        UILayer.BattleMenu.SetLock(true);
        if( waveCountModel == null )
        {
            waveCountModel = WaveCountModel.Instantiate("Battle/Prefabs/UI/waveCount", "L5");
        }
        
        var promise = new Deferred();
        Observable.Timer(TimeSpan.FromSeconds(0.5))
            .SelectMany(_ => waveCountModel.PlayAsObservable(this.Battle.CurrentWaveCount, this.Battle.TotalWaveCount))
            .Subscribe(_ =>
            {
                UILayer.BattleMenu.SetLock(false);
                promise.Resolve();
            }).AddTo(this.gameObject);
        return promise;
    }

    /// <summary>
    /// Holds a battle snapshot and a list of damage frames for a wave move, exposing them through
    /// IDamageStore.
    /// </summary>
    public class MoveWaveCommand : IDamageStore
    {
        public MoveWaveCommand()
        {
            this.Snapshot = new BattleSnapshot();
            this.DamageFrameList = new List<DamageFrame>();
        }

        public BattleSnapshot Snapshot { get; private set; }

        public List<DamageFrame> DamageFrameList { get; private set; }

        public DamageFrame CurrentFrame
        {
            get
            {
                // The current frame is the last in the list; with an empty list the index is -1
                // and the indexer throws ArgumentOutOfRangeException.
                var lastIndex = DamageFrameList.Count - 1;
                return DamageFrameList[lastIndex];
            }
        }
    }
}
