/*
 * Runs the guild battle screen as an app controller. Before resume it loads the GuildBattle scene
 * additively, and on resume it starts a coroutine that fetches constants (only when not cached),
 * battle information and asset bundles. That coroutine then prepares the manager's UI, starts the
 * service subscription and waits for the first fetch and for the UI before hiding loading and
 * offering the how-to popup. On stop, the subscriptions and the GuildBattle singleton are torn
 * down. Each Switch method shows scene loading, switches to MyPageController and unloads the
 * GuildBattle scene in the completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

public class GuildBattleController : AppController
{
	[SerializeField] private GuildBattle guildBattle;
	private GuildBattleManager manager;

	public GuildBattleManager Manager {
		get {
			// Looked up lazily and cached; the lookup repeats whenever the cached reference
			// compares equal to null, as a destroyed Unity object does.
			if(manager == null) manager = SingletonMonoBehaviour<GuildBattleManager>.Instance;
			return manager;
		}
	}

	public override void OnLSWillResume(object parameterObject, Action<bool> completion)
	{
		// Paired with SaveEnergy(null), which runs once the preparation coroutine has finished.
		SingletonMonoBehaviour<PerformanceService>.Instance.WasteEnergy(this);
		SingletonMonoBehaviour<ResourceService>.Instance.AddLoadLevel(ResourceLoadLevel.GuildBattle);
		// Additive mode keeps the current scenes loaded; the Switch methods unload this scene by
		// name later.
		SceneManager.LoadScene("GuildBattle", LoadSceneMode.Additive);
		// 読み込んだシーンにGuildBattleManagerを置く(Managerはシングルトンとして見つける)
		Observable.NextFrame().Subscribe(_ => GameObject.Find("/GuildBattle/GuildBattleManager").GetComponent<GuildBattleManager>());

		// Completion reports success at once, without waiting for the scene load, which Unity
		// performs on the next frame.
		completion.Invoke(true);
	}

	public override void OnLSResume()
	{
		SingletonMonoBehaviour<BackgroundManager>.Instance.Hide(false);
		base.ShowRootView();

		// Runs as a coroutine, so OnLSResume returns before any request has finished.
		PrepareGuildBattle();
	}

	public override void OnLSStop()
	{
		base.HideRootView();
		Popup.Clear();
		SingletonMonoBehaviour<BackKeyService>.Instance.Clear();

		// Teardown runs in reverse of setup: the manager's UI subscription first, then the service
		// subscription, then GuildBattle.
		Manager.Teardown();
		SingletonMonoBehaviour<GuildBattleService>.Instance.StopSubscribe();
		SingletonMonoBehaviour<GuildBattle>.Instance.Teardown();
	}

	public override void OnLSDestroy()
	{
	}

	/// <summary>
	/// ギルド対抗戦に必要な事前処理を行います
	/// </summary>
	private void PrepareGuildBattle()
	{
		StartCoroutine(PrepareGuildBattleCoroutine());
	}

	/// <summary>
	/// ギルド対抗戦に必要な事前処理を行います
	/// </summary>
	private IEnumerator PrepareGuildBattleCoroutine()
	{
		//GuildBattleの準備
		SingletonMonoBehaviour<GuildBattle>.Instance.Prepare();

		//GuildBattleの定数を取得
		if(!SingletonMonoBehaviour<GuildBattle>.Instance.ConstData.IsCachedConstsData)
			yield return SingletonMonoBehaviour<GuildBattleService>.Instance.RequestBattleConsts().StartAsCoroutine();

		//--必要な情報のAPIを叩いてAssetBundleを準備する準備をする

		//GuildBattleのInfomationを取得
		yield return SingletonMonoBehaviour<GuildBattleService>.Instance.RequestBattleInformation().StartAsCoroutine();

		//AssetBundle名の取得
		yield return SingletonMonoBehaviour<GuildBattleService>.Instance.PreFetchAssetBundles().ToYieldInstruction();

		// These bundle fetches rely on the names gathered by the prefetch above, so their order
		// matters.
		yield return SingletonMonoBehaviour<GuildBattleService>.Instance.FetchGuildBattleConstsAssetBundles().ToYieldInstruction();

		yield return SingletonMonoBehaviour<GuildBattleService>.Instance.FetchGuildBattleInformationAssetBundles().ToYieldInstruction();

		//ユーザインターフェースの準備
		Manager.Prepare();
		// Reads the battle information requested above, so it must come after those requests.
		Manager.UpdateUIWhenBattleInformations();

		//ギルド対抗戦の通信の開始
		SingletonMonoBehaviour<GuildBattleService>.Instance.StartSubscribe();
		//通信を受けたらUIを更新するように
		Manager.StartSubscribeUpdateUIWhenFetchBattle();

		//通信を一度受けるまで待つ
		yield return SingletonMonoBehaviour<GuildBattleService>.Instance.OnFirstFetchAsObservable().First().ToYieldInstruction();

		//UIの準備まで待つ
		while(true)
		{
			// Polls once per frame with no timeout, so this coroutine waits for as long as the UI
			// stays unprepared.
			if(Manager.IsPreparedUI) break;
			yield return null;
		}

		// One more frame passes before loading is hidden.
		yield return null;

		SingletonMonoBehaviour<PerformanceService>.Instance.SaveEnergy(null);

		//ローディングが表示されていたら隠す
		SingletonMonoBehaviour<LoadingManager>.Instance.Hide();

		//チュートリアル開始
		yield return StartCoroutine("TutorialPopupCoroutine");
	}

	/// <summary>
	/// ギルド対抗戦内のチュートリアルを行います。
	/// </summary>
	private IEnumerator TutorialPopupCoroutine()
	{
		//バトル説明ポップアップを表示
		if (HowToPlayPopup.IsShow((int)HowToPlayPopup.ScreenIds.GuildBattle))
		{
			// Waits until the popup is closed; the popup is attached to the manager's L5 layer
			// object.
			yield return HowToPlayPopup.WaitForPopupClose((int)HowToPlayPopup.ScreenIds.GuildBattle, Manager.UILayer.L5Transform.gameObject);
		}
	}

	/// <summary>
	/// マイページのコントローラの遷移
	/// </summary>
	public void SwitchMyPage()
	{
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		// A null parameter opens MyPage without a target page; the callback resets Page and then
		// unloads the additive scene.
		AppController.SwitchController("MyPageController", null, _ =>
			{
				Page.Initalize();
				UnityEngine.SceneManagement.SceneManager.UnloadScene("GuildBattle");
			});
	}

	/// <summary>
	/// マイページのギルドページへの遷移
	/// </summary>
	public void SwitchGuildPage()
	{
		// paramType tells MyPageController which page to open after the switch.
		var parameter = new Dictionary<string, object> {
			{ "paramType", MyPageController.ParamType.ToGuildPage }
		};
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		AppController.SwitchController("MyPageController", parameter, _ =>
			{
				Page.Initalize();
				UnityEngine.SceneManagement.SceneManager.UnloadScene("GuildBattle");
			});
	}

	/// <summary>
	/// マイページのショップへの遷移
	/// </summary>
	public void SwitchShopPage()
	{
		var parameter = new Dictionary<string, object> {
			{ "paramType", MyPageController.ParamType.ToShopPage }
		};
		SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
		AppController.SwitchController("MyPageController", parameter, _ =>
			{
				Page.Initalize();
				UnityEngine.SceneManagement.SceneManager.UnloadScene("GuildBattle");
			});
	}
}
