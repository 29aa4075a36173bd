/*
 * Scene-level singleton that owns the guild battle UI layer and effect manager and coordinates
 * their life cycle. Prepare readies both and starts a timer that advances GuildBattle time by 0.1
 * s per tick; Teardown stops the timer and the fetch subscription before tearing down effects and
 * UI. After StartSubscribeUpdateUIWhenFetchBattle, each fetch refreshes every view and the
 * effects, but only while GuildBattleController is the current controller.
 */
using UnityEngine;
using System;
using UniRx;

public class GuildBattleManager : SingletonMonoBehaviour<GuildBattleManager> {
  // 時間更新間隔（0.1f なら 0.1 秒ごとに更新）
  public static readonly float TIME_UNIT = 0.1f;

  // UILayer
  [SerializeField]
  private GuildBattleUILayer uiLayer;
  public GuildBattleUILayer UILayer {
    get {
      return uiLayer;
    }
  }

  // EffectManager
  [SerializeField]
  private GuildBattleEffectManager effectManager;
  public GuildBattleEffectManager EffectManager {
    get {
      return effectManager;
    }
  }

  /// <summary>
  /// Subscription handles kept so they can be disposed on stop or restart.
  /// </summary>
  private IDisposable timeStream = null;
  private IDisposable uiStream = null;

  /// <summary>
  /// Becomes true after the first fetch-driven refresh; nothing here sets it back to false.
  /// </summary>
  public bool IsPreparedUI { get; private set; }

  public void Prepare() {
    UILayer.Prepare();
    EffectManager.Prepare();

    StartTimeCount();
  }

  public void Teardown() {
    StopTimeCount();
    StopSubscribeUpdateUIWhenFetchBattle();

    EffectManager.Teardown();
    UILayer.Teardown();
  }

  public void SlideInHeaderAndFooter(float delay = 0.0f) {
    UILayer.Header.SetView(true, delay);
    UILayer.Footer.SetView(true, delay);
  }

  public void SlideOutHeaderAndFooter(float delay = 0.0f) {
    UILayer.Header.SetView(false, delay);
    UILayer.Footer.SetView(false, delay);
  }

  public void StartTimeCount() {
    // Stops any existing timer first so repeated calls never leave two timers advancing time.
    StopTimeCount();

    // Every tick adds the fixed TIME_UNIT rather than measured elapsed time, and AddTo also
    // disposes the subscription when gameObject is destroyed.
    timeStream = Observable.Interval(TimeSpan.FromSeconds(TIME_UNIT)).Subscribe(_ => {
      SingletonMonoBehaviour<GuildBattle>.Instance.UpdateTime(TIME_UNIT);
    }).AddTo(gameObject);
  }

  public void StopTimeCount() {
    if (timeStream == null) {
      return;
    }
    timeStream.Dispose();
    timeStream = null;
  }

  public void StartSubscribeUpdateUIWhenFetchBattle() {
    StopSubscribeUpdateUIWhenFetchBattle();
    uiStream = SingletonMonoBehaviour<GuildBattleService>.Instance.OnFetchAsObservable().Subscribe((UniRx.Unit res) => {
      // Fetches that arrive while another controller is current are ignored.
      if (SingletonMonoBehaviour<GameKit.LocateService>.Instance.CurrentControllerName == "GuildBattleController") {
        UpdateUIWhenFetchBattle();
      }
    });
  }

  public void StopSubscribeUpdateUIWhenFetchBattle() {
    if (uiStream != null) {
      uiStream.Dispose();
    }
    uiStream = null;
  }

  public void UpdateUIWhenFetchBattle() {
    UILayer.Header.UpdateView();
    UILayer.Footer.UpdateView();
    UILayer.Page.UpdateView();
    UILayer.Log.UpdateView();
    EffectManager.UpdateEffects();

    IsPreparedUI = true;
  }

  public void UpdateUIWhenBattleInformations() {
    UILayer.Header.UpdateViewOnce();
    UILayer.Footer.UpdateViewOnce();
    UILayer.Page.UpdateViewOnce();
    EffectManager.UpdateEffectsOnce();
    // The Once variants are used for initial battle information, while fetches use UpdateView plus
    // the effect sequence.
    UILayer.Background.UpdateViewOnce();
  }

  public void UpdateUIWhenCureBP() {
    UILayer.Footer.UpdateView();
  }

  public void UpdateUIWhenUseAbility() {
    // Also queues an effect sequence from the current fetch data.
    EffectManager.UpdateEffects();
    UILayer.Footer.UpdateViewOnce();
  }

  public GuildBattleController GetController() {
    return (GuildBattleController)SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController();
  }
}
