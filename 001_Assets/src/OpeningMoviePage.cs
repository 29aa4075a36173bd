/*
 * Plays a downloaded movie full screen, then hands control back to the page flow or, when there is
 * no page manager, to the title screen. Prepare sets the file, orientation and cancel flag;
 * PrepareOnce registers the movie for download and starts PlayCoroutine once asset bundles are
 * ready. The coroutine silences audio, hides the root view, switches orientation and plays the
 * movie, and Setup then reverses those changes.
 */
using System;
using UnityEngine;

using System.Collections;

using UniRx;

public class OpeningMoviePage : ObservablePage {

	public string fileName;

    public bool isCancel;

    public ScreenOrientation orientation;

    public OpeningMoviePage() {}

    public void Prepare(string fileName, ScreenOrientation orientation = ScreenOrientation.Portrait, bool isCancel = true) {
        this.fileName = fileName;
        this.orientation = orientation;
        this.isCancel = isCancel;

        this.Prepare();
    }

    protected override void PrepareOnce() {
      SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(true);

      if (Page.manager != null) {
        this.HideHeader();
        this.HideFooter();
        this.HideSubHeader();
        this.HideSubFooter();
      }

      this.UseAssetBundleLoadingView(SingletonMonoBehaviour<TutorialService>.Instance.LoadingParam);

      this.OnWillFetchResourceAsObservable().Subscribe(_ => {
        SingletonMonoBehaviour<ResourceService>.Instance.WillFetchSplitMovie(fileName);
      });

      this.OnPrepareAssetBundleAsObservable().Subscribe(_ => {
        StartCoroutine(this.PlayCoroutine(isCancel));
      });
    }

    protected override Promises.Promise Fetch(LoadingManager.Param loadingParam) {
      // Without a cached copy the movie has to be downloaded, so the progress-reporting fetch is
      // used; otherwise a plain fetch is enough.
      if(!ResourceService.MovieDownloadTask.ExistsCache(fileName)){
        return SingletonMonoBehaviour<ResourceService>.Instance.FetchWithProgress();
      }
      return SingletonMonoBehaviour<ResourceService>.Instance.Fetch();
    }

    private IEnumerator PlayCoroutine(bool isCancel) {
      // With isCancel a tap stops the movie; otherwise no controls are shown and playback cannot
      // be skipped.
      var controlMode = FullScreenMovieControlMode.Hidden;
      if (isCancel) {
          controlMode = FullScreenMovieControlMode.CancelOnInput;
      }

      SingletonMonoBehaviour<AudioService>.Instance.StopBGM ();
      SingletonMonoBehaviour<AudioService>.Instance.StopPlayingAllSound();
      SingletonMonoBehaviour<AudioService>.Instance.StopPlayingAllVoice ();

      (SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController() as AppController).RootView.SetActive(false);//Canvasを抹殺
      
      Screen.orientation = orientation;
      // Five frames pass after the orientation change so playback starts only after the rotation
      // has had frames to apply.
      yield return Observable.TimerFrame(5).ToYieldInstruction();

      var filePath = ResourceService.MovieDownloadTask.GetCachePath(fileName);

      Debug.Log ("play movie: " + filePath);

      // Unity pauses while a full-screen movie plays, so the following lines run after playback
      // ends; the extra frame waits let rendering resume before Setup.
      Handheld.PlayFullScreenMovie(filePath, Color.black, controlMode, FullScreenMovieScalingMode.AspectFit);

      yield return new WaitForEndOfFrame();
      yield return new WaitForEndOfFrame();
      yield return Observable.TimerFrame(2).ToYieldInstruction();

      this.Setup();
    }

    private void Setup() {
      Screen.orientation = ScreenOrientation.Portrait;

      SingletonMonoBehaviour<PerformanceService>.Instance.RestituteEnergy(this);
      (SingletonMonoBehaviour<GameKit.LocateService>.Instance.GetCurrentController() as AppController).RootView.SetActive(true);
      System.GC.Collect();

      // With a page manager the page is torn down normally and the tutorial advanced; without one
      // it is destroyed and the title background shown instead.
      if (Page.manager != null) {
        this.Teardown();

        this.StopTargetTweens(Page.HeaderObject);
        this.StopTargetTweens(Page.FooterObject);
        Page.current = null;

        this.OnComplete();
      }
      else {
        GameObject.Destroy(this.gameObject);
        SingletonMonoBehaviour<BackgroundManager>.Instance.ShowTitleBG();
      }
    }

  private void OnComplete() {
    this.ProgressTutorialStep();

  }
}
