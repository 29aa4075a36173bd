/*
 * Collects device identifiers: the Android ID is read synchronously through JNI, and the
 * advertising ID is requested from Unity asynchronously. LoadAsync resets all three values to
 * empty and starts both reads. It then completes after the advertising callback or five unscaled
 * seconds, whichever comes first. Errors from the wait are swallowed, so a subscriber still gets
 * one value and completion.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;

public class NativeDeviceService : SingletonMonoBehaviour<NativeDeviceService> {
  private const float TIMEOUT_SECONDS = 5f;

  /// <summary>
  /// Set by OnLoad and never cleared, including by Initialize.
  /// </summary>
  private bool isLoaded;

  public string AdvertisingId { get; private set; }

  public string Idfa { get; private set; }
  public string PlatformId { get; private set; }

  public void Initialize() {
    AdvertisingId = string.Empty;
    Idfa = string.Empty;
    PlatformId = string.Empty;
  }

  public IObservable<UniRx.Unit> LoadAsync() {
    return Observable.Create<UniRx.Unit>(observer => {
      Initialize();
      LoadPlatformId();
      LoadAdvertisingId();
      return Observable
        .FromCoroutine(() => WaitLoading())
        .Subscribe(_ => {
          observer.OnNext(UniRx.Unit.Default);
          observer.OnCompleted();
        }, e => {
          observer.OnNext(UniRx.Unit.Default);
          observer.OnCompleted();
        });
    });
  }

  private void LoadPlatformId() {
    PlatformId = GetAndroidId();
  }

  private void LoadAdvertisingId() {
    var isAsyncSuccess = UnityEngine.Application
      .RequestAdvertisingIdentifierAsync(OnReceiveAdvertisingId);

    // When the request cannot be started no callback comes, so loading is marked done at once and
    // AdvertisingId stays empty.
    if (!isAsyncSuccess) {
      OnLoad();
    }
  }

  private void OnReceiveAdvertisingId(
      string advertisingId, bool isTrackingEnabled, string error) {
    // An error or disabled tracking leaves AdvertisingId empty, but either way the wait ends.
    if (string.IsNullOrEmpty(error)) {
      if (isTrackingEnabled) {
        AdvertisingId = advertisingId;
      }
    }
    OnLoad();
  }

  private void OnLoad() {
    isLoaded = true;
  }

  private IEnumerator WaitLoading() {
    // Unscaled time keeps the five-second limit independent of Time.timeScale.
    var timeoutAt = Time.unscaledTime + TIMEOUT_SECONDS;
    while (!isLoaded) {
      if (Time.unscaledTime >= timeoutAt) {
        break;
      }
      yield return null;
    }
  }

  private string GetAndroidId() {
    // Walks UnityPlayer.currentActivity to its ContentResolver and asks Settings.Secure for
    // android_id. Each Java reference is disposed when its block exits.
    using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
      using (var activity = up.GetStatic<AndroidJavaObject>("currentActivity")) {
        using (var contentResolver = activity.Call<AndroidJavaObject>("getContentResolver")) {
          using (var settingSecure = new AndroidJavaClass("android.provider.Settings$Secure")) {
            return settingSecure.CallStatic<string>("getString", contentResolver, "android_id");
          }
        }
      }
    }
  }
}
