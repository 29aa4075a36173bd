/*
 * Runs a gacha reveal sequence. The constructor builds the start, run, rarity and multiple-result
 * animations plus three voice-line animations, and has each prepare from the same Parameter.
 * FetchAssetBundles queues their bundles, Prepare finds or creates the panel they draw into, Play
 * steps through them as a coroutine that waits for taps, and Teardown releases them. Prepare must
 * run before Play and Teardown, because it sets the container, the lowered BGM volume and the
 * subscription bag that both of them use. The multiple-result stage walks multipleGachaResultList
 * with a shared index and advances on each tap through timer-gated mouse streams.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UniLinq;

public class GachaAnimationFacade {
    /// <summary>
    /// Carries the data of one draw. All four read-only properties read firstResult, so RarestId is
    /// the first result's rarity and not a maximum over multipleGachaResultList.
    /// </summary>
    public class Parameter {
        public Gacha gacha;
        public GachaResult firstResult;
        public List<GachaResult> multipleGachaResultList;
        public bool willGradeUp;

        public Parameter(Gacha gacha, GachaResult firstResult, List<GachaResult> multipleGachaResultList, bool willGradeUp = false) {
            this.gacha = gacha;
            this.firstResult = firstResult;
            this.multipleGachaResultList = multipleGachaResultList;
            this.willGradeUp = willGradeUp;
        }

        public int RarestId {
            get { return firstResult.RarityId; }
        }

        public bool WillAwake {
            get { return firstResult.WillAwake; }
        }

        public bool IsItem {
            get { return !firstResult.IsUnit; }
        }

        public int MasterId {
            get { return firstResult.MasterId; }
        }
    }

    /// <summary>
    /// Delay before a tap is listened for on each multiple-result card and awake screen, so taps in
    /// the first 0.4 seconds after a card appears are ignored.
    /// </summary>
    static readonly TimeSpan MULTIPLE_WAIT_SECONDS = TimeSpan.FromSeconds(0.4);
    /// <summary>
    /// Bundles queued for every draw, whatever the pay type.
    /// </summary>
    public static readonly List<string> GACHA_ANIMATION_PATHS = new List<string> {
        "commons/animation/ss/gacha/iona/doya",
        "commons/animation/ss/gacha/part/4",
        "commons/animation/ss/gacha/part/5",
        "commons/animation/ss/gacha/part/item",
        "commons/animation/ss/gacha/part/normal",
        "commons/animation/ss/gacha/part/normal2",
        "commons/animation/ss/gacha/part/rare3",
    };
    /// <summary>
    /// Sprite bundles queued only when the gacha is free.
    /// </summary>
    public static readonly List<string> GACHA_ANIMATION_PATHS_NORMAL = new List<string> {
        "sprites/gacha/normal/2048",
        "sprites/gacha/normal/base",
        "sprites/gacha/normal/base2048",
        "sprites/gacha/normal/effect2048",
        "sprites/gacha/normal/character",
    };
    /// <summary>
    /// Sprite bundles queued only when the gacha is not free.
    /// </summary>
    public static readonly List<string> GACHA_ANIMATION_PATHS_RARE = new List<string> {
        "sprites/gacha/rare/2048",
        "sprites/gacha/rare/base",
        "sprites/gacha/rare/base2048",
        "sprites/gacha/rare/effect2048",
        "sprites/gacha/rare/character",
    };

    Parameter parameter;

    GachaAnimationText gachaAnimationText;
    GachaAnimationSkipButton gachaAnimationSkipButton;
    GachaRarityAnimation rarityAnimation;
    GachaStartAnimation startAnimation;
    GachaRunAnimation runAnimation;
    GachaMultipleAnimation multipleAnimation;

    IonaAnimation ionaStartAnimation;
    IonaAnimation ionaRunAnimation;
    IonaAnimation ionaEndAnimation;

    GameObject containerObject;
    float bgmVolume;
    /// <summary>
    /// Position in multipleGachaResultList. Prepare resets it to 0 and LoopMultipleAnimation
    /// advances it.
    /// </summary>
    int multipleAnimationIndex = 0;

    IDisposable loopGearDisposable;
    /// <summary>
    /// Holds the tap subscriptions of the multiple-result loop, so Teardown can cut the chain if
    /// the sequence is skipped mid-loop.
    /// </summary>
    CompositeDisposable eventResources;

    /// <summary>
    /// The three IonaAnimation parts share one text label, and the run and multiple animations
    /// share one rarityAnimation. That sharing is why LoopMultipleAnimation resets the rarity for
    /// each card.
    /// </summary>
    public GachaAnimationFacade(Parameter parameter) {
        this.parameter = parameter;
        gachaAnimationText = new GachaAnimationText();
        gachaAnimationSkipButton = new GachaAnimationSkipButton();
        rarityAnimation = new GachaRarityAnimation();

        ionaStartAnimation = new IonaAnimation(IonaAnimation.Type.Begining, gachaAnimationText);
        ionaRunAnimation = new IonaAnimation(IonaAnimation.Type.Cutin, gachaAnimationText);
        ionaEndAnimation = new IonaAnimation(IonaAnimation.Type.Notice, gachaAnimationText);

        startAnimation = new GachaStartAnimation(ionaStartAnimation);
        runAnimation = new GachaRunAnimation(
            ionaRunAnimation,
            rarityAnimation);
        multipleAnimation = new GachaMultipleAnimation(rarityAnimation);

        ionaStartAnimation.Prepare(this.parameter);
        ionaRunAnimation.Prepare(this.parameter);
        ionaEndAnimation.Prepare(this.parameter);
        startAnimation.Prepare(this.parameter);
        runAnimation.Prepare(this.parameter);
        multipleAnimation.Prepare(this.parameter);
    }

    /// <summary>
    /// Only queues downloads through WillFetch. The pay type picks one of the two sprite sets,
    /// while the common list, the awake and rarity bundles and each part's own paths are always
    /// added.
    /// </summary>
    public void FetchAssetBundles() {
        if (!(this.parameter.gacha.IsFree)) {
            foreach (var asset in GACHA_ANIMATION_PATHS_RARE) {
                ResourceService.Instance.WillFetch(asset, 0);
            }
        } else {
            foreach (var asset in GACHA_ANIMATION_PATHS_NORMAL) {
                ResourceService.Instance.WillFetch(asset, 0);
            }
        }
        foreach (var asset in GACHA_ANIMATION_PATHS) {
            ResourceService.Instance.WillFetch(asset, 0);
        }

        ResourceService.Instance.WillFetch(MyPageManager.AWAKE_ASSET_BUNDLE_PATH, 0);
        ResourceService.Instance.WillFetch(MyPageManager.RARITY_ASSET_BUNDLE_PATH, 0);
        ResourceService.Instance.WillFetch(startAnimation.GetAssetBundlePath(parameter.gacha), 0);
        ResourceService.Instance.WillFetch(runAnimation.GetAssetBundlePath(), 0);
        ResourceService.Instance.WillFetch(ionaStartAnimation.GetVoiceAssetPath(), 0);
        ResourceService.Instance.WillFetch(ionaRunAnimation.GetVoiceAssetPath(), 0);
        ResourceService.Instance.WillFetch(ionaEndAnimation.GetVoiceAssetPath(), 0);
    }

    /// <summary>
    /// The container has to exist before any PrepareGameObjects call, since every part looks up its
    /// objects inside it. skipAction is handed to the skip button's click.
    /// </summary>
    public void Prepare(Action skipAction) {
        containerObject = CreateCallAnimationPanelObject();

        gachaAnimationText.Prepare(containerObject);
        gachaAnimationSkipButton.Prepare(containerObject, skipAction);

        startAnimation.PrepareGameObjects(parameter, containerObject);
        runAnimation.PrepareGameObjects(parameter, containerObject);

        ionaStartAnimation.PrepareGameObjects(parameter, containerObject);
        ionaRunAnimation.PrepareGameObjects(parameter, containerObject);
        ionaEndAnimation.PrepareGameObjects(parameter, containerObject);

        rarityAnimation.PrepareGameObjects(parameter, containerObject);

        // The multiple animation is prepared for index 0 here, so the first card is ready before
        // the loop starts.
        multipleAnimationIndex = 0;
        multipleAnimation.PrepareGameObjects(parameter, containerObject, multipleAnimationIndex);

        // 音関連
        bgmVolume = UserService.Instance.Player.Configuration.BgmVolume;
        // Lowers the music to a third of the saved level for the animation, for example 0.9
        // becomes 0.3. Teardown writes the saved value back.
        UserService.Instance.Player.Configuration.BgmVolume = bgmVolume / 3;
        AudioService.Instance.SetBGMVolume();

        // A fresh bag on each Prepare, since Teardown disposes the previous one.
        eventResources = new CompositeDisposable();
    }

    public void Teardown() {
        startAnimation.Teardown();
        runAnimation.Teardown();

        ionaStartAnimation.Teardown();
        ionaRunAnimation.Teardown();
        ionaEndAnimation.Teardown();

        rarityAnimation.Teardown();
        gachaAnimationText.Teardown();
        gachaAnimationSkipButton.Teardown();

        Page.manager.HideAwake();

        // NOTE: 演出中に表示したモンスターを削除する
        Script_SpriteStudio_Root[] roots = containerObject.transform.GetComponentsInChildren<Script_SpriteStudio_Root>(true);
        foreach (var root in roots) {
            GameObject.Destroy(root.gameObject);
        }

        // assetbundleは破棄
        ResourceService.Instance.UnloadAssets(ResourceLoadLevel.Gacha);

        // Disposing stops any pending tap subscription from the multiple-result loop, so a skipped
        // sequence stops advancing.
        eventResources.Dispose();

        UserService.Instance.Player.Configuration.BgmVolume = bgmVolume;
        AudioService.Instance.SetBGMVolume();

        // Only the reference is dropped. The panel stays under L4, where
        // CreateCallAnimationPanelObject finds and reuses it next time.
        containerObject = null;
    }

    /// <summary>
    /// Each stage is awaited by turning its observable or promise into a coroutine. The player taps
    /// after the start, after the run, after each awaking result and multiple-result card, and
    /// after the closing notice.
    /// </summary>
    public IEnumerator Play() {
        yield return startAnimation.Play().StartAsCoroutine();

        yield return MouseDownOnceStream().StartAsCoroutine();

        startAnimation.Hide();
        ionaStartAnimation.Hide();
        gachaAnimationText.Hide();

        startAnimation.StopLoopSE();

        yield return runAnimation.Play().StartAsCoroutine();

        runAnimation.StopWithoutLoopTarget();

        yield return MouseDownOnceStream().StartAsCoroutine();

        // The rarity display is hidden before the first result's awake screen can appear.
        rarityAnimation.Hide();

        yield return FirstResultAwake().ToObservable().StartAsCoroutine();

        // Clears the awake screen FirstResultAwake may have shown before the multiple-result cards
        // begin.
        Page.manager.HideAwake();
        yield return ExecuteMultipleAnimation().ToObservable().StartAsCoroutine();

        yield return ionaEndAnimation.Play().StartAsCoroutine();

        yield return MouseDownOnceStream().StartAsCoroutine();

        runAnimation.Hide();
        ionaEndAnimation.Hide();
        gachaAnimationText.Hide();
    }

    /// <summary>
    /// Resolves once the loop passes the last result. With an empty list it is already resolved
    /// when returned.
    /// </summary>
    Promises.Deferred ExecuteMultipleAnimation() {
        Promises.Deferred deferred = new Promises.Deferred();

        LoopMultipleAnimation(deferred);

        return deferred;
    }

    /// <summary>
    /// Each call shows the card at the current index and subscribes a tap that calls back into this
    /// method. Trace with two results: the first call shows card 0 and sets the index to 1; a tap
    /// shows card 1 and sets it to 2; the next tap finds 2 equal to Count and resolves. A result
    /// that awakes puts its awake screen and a second tap between cards. The card's result is
    /// captured in a local, so the callback acts on the card shown and not on the advanced index.
    /// </summary>
    void LoopMultipleAnimation(Promises.Deferred deferred) {
        var items = parameter.multipleGachaResultList;

        if (multipleAnimationIndex < items.Count) {
            var result = parameter.multipleGachaResultList[multipleAnimationIndex];
            rarityAnimation.Hide();
            rarityAnimation.SetRarity(result.RarityId);
            multipleAnimation.PrepareGameObjects(parameter, containerObject, multipleAnimationIndex);

            multipleAnimation.Show();
            multipleAnimation.Play();

            Observable.Timer(MULTIPLE_WAIT_SECONDS)
                .First()
                .SelectMany(_ => MouseDownOnceStream())
                .Subscribe(_ => {
                    if (result.WillAwake) {
                        multipleAnimation.Stop();
                        rarityAnimation.Hide();

                        Page.manager.ShowAwake(result.MasterId, false);

                        Observable.Timer(MULTIPLE_WAIT_SECONDS)
                            .First()
                            .SelectMany(__ => MouseDownOnceStream())
                            .Subscribe(__ => {
                                Page.manager.HideAwake();
                                LoopMultipleAnimation(deferred);
                            })
                            .AddTo(eventResources);
                    } else {
                        LoopMultipleAnimation(deferred);
                    }
                })
                .AddTo(eventResources);

            // Advanced right after subscribing and before any tap fires, so the recursive call
            // reads the following result.
            multipleAnimationIndex++;
        } else {
            deferred.Resolve();
        }
    }

    /// <summary>
    /// Resolves at once unless the first result awakes. In that case it waits for ShowAwake's
    /// stream to emit and then for a tap.
    /// </summary>
    Promises.Deferred FirstResultAwake() {
        Promises.Deferred deferred = new Promises.Deferred();

        runAnimation.HideCharacter();
        if (parameter.WillAwake) {
            Page.manager.ShowAwake(parameter.MasterId, false)
                .SelectMany(_ => MouseDownOnceStream())
                .Subscribe(_ => deferred.Resolve());
        } else {
            deferred.Resolve();
        }

        return deferred;
    }

    /// <summary>
    /// Reuses a CallAnimationPanel already under L4. Otherwise it instantiates the prefab from
    /// Resources and names it after the prefab, so a later Find locates it. The scale and offset
    /// are applied only when the panel is created.
    /// </summary>
    GameObject CreateCallAnimationPanelObject() {
        Transform panelTransform = GameObject.Find("L4").transform.Find("CallAnimationPanel");
        if (panelTransform == null) {
            GameObject panelPrefab = Resources.Load<GameObject>("Scout/Prefabs/CallAnimationPanel");
            Transform containerTransform = NGUITools.AddChild(GameObject.Find("L4"), panelPrefab).transform;
            containerTransform.name = panelPrefab.name;
            panelTransform = containerTransform.transform;

            panelTransform.localScale = new Vector3(1.14f, 1.14f);
            panelTransform.localPosition = new Vector3(-10f, 0);
        }
        return panelTransform.gameObject;
    }

    /// <summary>
    /// Emits on the first frame the primary button goes down, then completes. Each call builds a
    /// new stream, so presses before the call don't count.
    /// </summary>
    IObservable<long> MouseDownOnceStream() {
        return Observable.EveryUpdate()
            .Where(_ => Input.GetMouseButtonDown(0))
            .First();
    }
}
