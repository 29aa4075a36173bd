/*
 * Runs the title screen. Prepare caches the child objects and hides the buttons. Regist checks the
 * device, requests a push token, signs up, and hands off to Login. Login prefetches resources and
 * then re-enables the buttons. Tapping start either registers again or downloads asset bundles if
 * needed, then routes to a saved quest resume, to my page, or to registration. Callbacks from the
 * Done, Fail and Always promises and UniRx timers carry the flow between these steps.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;

public class TitleManager : SingletonMonoBehaviour<TitleManager> {

	GameObject startButtonObject;
	bool isRegisted = false;
	UIButton takeOverButton;
	UILabel versionLabel;

	/// <summary>
	/// Must run before the other methods, because ActivateButton and the handlers use the cached
	/// fields.
	/// </summary>
	public void Prepare() {
		startButtonObject = transform.Find("Start").gameObject;
		takeOverButton = transform.Find("Button").GetComponent<UIButton>();
		versionLabel = transform.Find("VersionLabel").GetComponent<UILabel>();

		versionLabel.text = string.Format("Version. {0}({1})", Setting.Instance.ClientVersion, Setting.Instance.Revision);

		EventDelegate.Add(takeOverButton.onClick, () => OnClickTakeOver());

		ActivateButton(false);
	}

	/// <summary>
	/// If CheatChecker fails, shows a popup that quits the app and goes no further. Otherwise it
	/// clears isRegisted before signing up again.
	/// </summary>
	public void Regist() {

		if (CheatChecker.IsSafety() == false) {
			Popup.Instance.Message("ルート化・脱獄したスマホからはご利用いただけません").Done(() => {
				Application.Quit();
			});
			return;
		}

		isRegisted = false;
		PushNotificationService.Instance.RequestDeviceToken();
		Initializer.Instance.Prepare();
		Initializer.Instance.SignUp().Done(() => {
			Login();
		});
	}

	/// <summary>
	/// isRegisted becomes true only when the prefetch succeeds, but Always re-enables the buttons
	/// either way. After a failed prefetch, a start tap therefore runs Regist again. AddTo ties the
	/// BGM timer to this component's lifetime.
	/// </summary>
	void Login() {
		var resourceService = ResourceService.Instance;
		resourceService.PreFetch().Done(()=>{
			isRegisted = true;
		}).Always(()=>{
			ActivateButton(true);
			PerformanceService.Instance.SaveEnergy();
			Observable.Timer(TimeSpan.FromSeconds(0.5f)).Subscribe(_ => {
				Page.PrepareBGM("opening");
			}).AddTo(this);
		});
	}

	/// <summary>
	/// After a confirmed migration, the buttons are hidden and the app goes back to the title. On
	/// failure, the buttons are shown again.
	/// </summary>
	public void OnClickTakeOver() {
		Initializer.Instance.ConfirmMigration().Done(()=>{
			ActivateButton(false);
			Initializer.BackToTitle();
		}).Fail(()=>{
			ActivateButton(true);
		});
	}

	public void OnClickTermsOfService() {
		TermsOfServicePopup.Instance.Open(true);
	}

	public void OnClickInquiry() {
		InquiryPopup.Instance.Open();
	}

	public void OnClickCacheClear() {
		var message = "キャッシュを削除しますか？\nイラストや音楽が正常に表示されない場合にお試しください。";
		Popup.Instance.Confirm(message, "確認").Done(() => {

			var resourceService = ResourceService.Instance;
			resourceService.CleanCache();
		});
	}

	/// <summary>
	/// Hides the buttons first, so repeated taps cannot start a second flow.
	/// </summary>
	public void OnStartTap () {
		ActivateButton(false);

		if (isRegisted) {
			var resourceService = ResourceService.Instance;
			if (resourceService.IsPrepared == false) {
				var requester = new API.Requester();
				resourceService.DownloadAssetBundles(requester).Done(() => {
					// 通信処理内だと、遷移に失敗することがあるので、遅延させたものをコールする
					Observable.Timer(TimeSpan.FromSeconds(0.30f)).Subscribe(_ => {
						SwitchController();
					});
				});
			} else {
				SwitchController();
			}
		} else {
			Regist();
		}
	}

	public void OnClickMovieButton() {
		var tutorialService = TutorialService.Instance;
		tutorialService.ShowMoviePage("opening.mp4", ScreenOrientation.Landscape, false, _ => {}, this.transform.parent.gameObject);
	}

	/// <summary>
	/// The back key default action is set only when the buttons are enabled. The movie button shows
	/// only outside the tutorial. The cache button shows when the tutorial step is at or past
	/// FirstFree in TutorialStep's numeric order, or is Finished.
	/// </summary>
	public void ActivateButton(bool isEnable) {
		if (isEnable) {
			startButtonObject.SetActive(true);

			var backKeyServiceInstance = SingletonMonoBehaviour<BackKeyService>.Instance;
			Debug.Assert(backKeyServiceInstance != null);
			backKeyServiceInstance.DefaultAction = Initializer.ConfirmApplicationQuit;
		} else {
			startButtonObject.SetActive(false);
		}

		TutorialService _tutorialService = TutorialService.Instance;
		transform.Find("MovieButton").gameObject.SetActive(isEnable && !_tutorialService.IsTutorial());
		transform.Find("CleanCacheButton").gameObject.SetActive(isEnable && ((_tutorialService.step >= TutorialStep.FirstFree) || (TutorialStep.Finished == _tutorialService.step)));
	}

	/// <summary>
	/// Saved quest progress takes priority. Otherwise the user goes to my page if registered or not
	/// in the tutorial, and to registration if not.
	/// </summary>
	void SwitchController() {
		if (QuestProgressData.IsExistsProgressData()) {
			CheckQuestProgressData();
		} else {
			var tutService = TutorialService.Instance;
			if (tutService.IsRegisted || !tutService.IsTutorial()) {
				SwitchMyPageController();
			} else {
				SwitchRegistController();
			}
		}
	}

	void SwitchMyPageController() {
		LoadingManager.Instance.Show(LoadingType.Scene);
		AppController.SwitchController("MyPageController", null, null);
	}

	void SwitchRegistController() {
		LoadingManager.Instance.Show(LoadingType.Scene);
		AppController.SwitchController("RegistController", null, null);
	}

	/// <summary>
	/// Unreadable saved data, or a failed resume request, deletes the prefs and falls back to my
	/// page. The confirmation popup appears only after the server accepts the resume.
	/// </summary>
	void CheckQuestProgressData() {
		var data = QuestProgressData.CreateFromPrefs();
		if (data == null) {
			QuestProgressData.DeletePrefs();
			SwitchMyPageController();
			return;
		}

		var req = new API.QuestResumeRequest();
		req.GameType = (int)data.GameType;
		req.QuestSessionId = data.QuestSessionId;
		req.QuestId = data.QuestId;

		API.Requester.StartWithAsObservable<API.QuestResumeResponse>(req).Subscribe(delegate (API.QuestResumeResponse res) {
			ConfirmResumeBattle(data);
		}, delegate (Exception e) {
			QuestProgressData.DeletePrefs();
			SwitchMyPageController();
		});
	}

	/// <summary>
	/// Declining deletes the saved progress. For Advance games, the challenging quest is rebuilt
	/// with a one-element unit list holding the companion's id before the battle controller starts.
	/// </summary>
	void ConfirmResumeBattle(QuestProgressData data) {
		var message = "中断したクエストがあります。再開しますか？";
		Popup.Instance.Confirm(message).Done(()=>{
			BackgroundManager.Instance.Hide();
			LoadingManager.Instance.Show(LoadingType.Scene);
			if (data.GameType == Battle.GameType.Advance)
			{
				var _unitIdList = new List<string>(1);
				_unitIdList.Add(data.Companion.Id);
				var challengingQuest = ChallengingQuest.PrepareChallengingQuest((int)data.GameType, data.QuestId, data.PartyId, _unitIdList);
				UserService.Instance.UpdateChallengingQuest(challengingQuest);
			}
			var option = QuestStartHelper.ToControllerParameter(data);
			AppController.SwitchController("BattleController", option, _=>{
				LoadingManager.Instance.Hide();
			});
		}).Fail(()=>{
			QuestProgressData.DeletePrefs();
			SwitchMyPageController();
		});
	}
}
