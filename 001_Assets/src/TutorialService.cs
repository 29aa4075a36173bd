/*
 * Drives the first-run tutorial as a step machine. Prepare sets the current step, plus server
 * messages and units, and NextStep shows the page, movie, story or quest for that step with a
 * completion callback. Each callback calls ChangeStep or SaveStepAndJumpToMyPage, which persist
 * the next step through SaveStep. ChangeStep then calls NextStep again, so control loops from page
 * completion to save to dispatch until Finished. Checkpoint steps are saved on the server and
 * locally, the rest only locally. During tutorial battles, other members supply scripted units and
 * turn lists, adjust hate and HP, and play messages filtered from the prepared list.
 */
using System;
using System.Collections.Generic;

using API;
using GameKit;
using Promises;
using UniLinq;
using UnityEngine;
using UniRx;

/// <summary>
/// チュートリアルのサービス
/// </summary>
public class TutorialService : SingletonMonoBehaviour<TutorialService>
{
	// 現在のステップ
	public TutorialStep step { get; private set; }

	// 前に表示していたページ
	public Page BeforePage { get; private set; }

	// 一つ前に表示していたページがあるか
	public bool HasBeforePage { get { return (BeforePage != null); } }

	// ローディングした時の設定
	public LoadingManager.Param LoadingParam { get { return HasBeforePage ? LoadingManager.Param.Default : LoadingManager.Param.Scene; } }

	// 登録済みかどうか
	public bool IsRegisted { get { return 5 <= (int)step; } }

	// メッセージ
	List<SimpleMessageParagraphResponse> messages;
	// 準備済みのユニット
	List<Unit> unitList;

	// ガイド表示
	TutorialGuide guide;

	// チェックポイント一覧
	static readonly List<TutorialStep> checkPointList = new List<TutorialStep>() {
		TutorialStep.Download,
		TutorialStep.InputName,
		TutorialStep.SelectRealm,
		TutorialStep.Quest1,
		TutorialStep.Story1,
		TutorialStep.Opening,
		TutorialStep.Story2,
		TutorialStep.Quest2,
		TutorialStep.EndingTalk,
		TutorialStep.Finished
	};

	// チュートリアルで使われるクエストId
	public static readonly int FirstTutorialQuestId = 99800;
	public static readonly int SecondTutorialQuestId = 1;

	/// <summary>
	/// デフォルトで使う準備
	/// </summary>
	public void Prepare()
	{
		// Default preparation marks the tutorial as done, so IsTutorial() returns false; messages
		// and unitList are not touched.
		step = TutorialStep.Finished;
	}

	/// <summary>
	/// ロビーコントローラで使う準備
	/// </summary>
	public void Prepare(TutorialCurrentResponse response)
	{
		// The server's step is taken as is; units are converted through Hero.Create so
		// GetTutorialUnits can index them later (Quest1 reads indices 0 and 5).
		step = (TutorialStep)response.TutorialStep;
		messages = response.Messages;

		unitList = new List<Unit>(response.Units.Count);
		foreach (var unit in response.Units)
		{
			unitList.Add(Hero.Create(unit));
		}
	}

	/// <summary>
	/// デフォルトで使われるもので簡易メッセージが送信された時に使う準備
	/// </summary>
	public void Prepare(FetchSimpleMessageParagraphResponse response)
	{
		// Marks the tutorial finished but keeps the messages, so ShowMessageWindow can still
		// filter them.
		step = TutorialStep.Finished;
		messages = response.Messages;
	}

	/// <summary>
	/// チュートリアル中かどうか
	/// </summary>
	public bool IsTutorial()
	{
		return TutorialUtility.IsTutorial(step);
	}

	#region Player

	/// <summary>
	/// ステップセーブ
	/// </summary>
	public IObservable<TutorialStep> SaveStep(TutorialStep step)
	{
		// Cold observable: nothing is saved until it is subscribed. Steps outside checkPointList,
		// such as Introduction or MyPage, are written only to local prefs and emitted at once.
		// Checkpoint steps go to the server first, with OnErrorRetry resubscribing on errors. The
		// step the server returns, not the requested one, is stored locally and emitted.
		return Observable.Create<TutorialStep>(observer =>
		{
			if (!checkPointList.Contains(step))
			{
				observer.OnNext(SaveStepInternal(step));
				observer.OnCompleted();
				return Disposable.Empty;
			}

			return RequestTutorialUpdate(step)
				.OnErrorRetry()
				.Subscribe(
					response => observer.OnNext(SaveStepInternal((TutorialStep)response.TutorialStep)),
					e => observer.OnError(e),
					() => observer.OnCompleted()
				);
		});
	}

	/// <summary>
	/// ステップ保存
	/// </summary>
	TutorialStep SaveStepInternal(TutorialStep step)
	{
		// チュートリアル終了
		if (step == TutorialStep.Finished)
		{
			// FoxからのPushで終了通知
			SingletonMonoBehaviour<FoxService>.Instance.SendTutorialFinish();

			// MATで終了通知
			SingletonMonoBehaviour<MATService>.Instance.TutorialComplete();
		}

		// ステップ履歴保存
		this.step = TutorialUtility.SaveTutorialStep(step);

		return this.step;
	}

	/// <summary>
	/// ステップの変更
	/// </summary>
	private void ChangeStep(TutorialStep step)
	{
		// After saving, NextStep dispatches on this.step, which SaveStepInternal has just set to
		// the saved value.
		SaveStep(step).Subscribe(_ => NextStep());
	}

	/// <summary>
	/// ステップの変更(ステップを遷移させ、保存するステップを変更)
	/// </summary>
	private void ChangeStep(TutorialStep nextStep,TutorialStep saveStep)
	{
		// Init means "no separate save step". Example: Story1 calls ChangeStep(Opening, Story2),
		// so Story2 is persisted while the opening movie is shown next; resuming from the saved
		// step lands on Story2.
		if (saveStep == TutorialStep.Init) saveStep = nextStep;
		
		SaveStep(saveStep).Subscribe(_ =>
		{
			// Overrides the saved step that SaveStepInternal just assigned, so dispatch goes to
			// nextStep instead.
			this.step = nextStep;
			NextStep();
		});
	}

	#endregion

	#region Step

	/// <summary>
	/// ステップ遷移
	/// </summary>
	public void NextStep(Dictionary<string, object> parameter)
	{
	}

	/// <summary>
	/// ステップ遷移
	/// </summary>
	public void NextStep()
	{
		// Each case shows one screen and moves to the next step when it completes; Init falls
		// through to Download. A step with no case does nothing.
		switch (step)
		{
			case TutorialStep.Init:
			case TutorialStep.Download:
				ShowPage<DataDownloadPage>("Loading/Prefabs", "DataDownloadPanel", _ => ChangeStep(TutorialStep.InputName));
				break;

			case TutorialStep.InputName:
				ShowPage<PlayerNameInputPage>("Tutorial/Prefabs", "PlayerNameInputPanel", _ => ChangeStep(TutorialStep.SelectRealm));
				break;

			case TutorialStep.SelectRealm:
				ShowPage<TutorialRealmSelectPage>("Tutorial/Prefabs", "TutorialRealmSelectPanel", _ => ChangeStep(TutorialStep.Introduction));
				break;

			case TutorialStep.Introduction:
				ShowMoviePage("introduction.mp4", ScreenOrientation.Portrait, false, _ => ChangeStep(TutorialStep.Quest1));
				break;

			case TutorialStep.Quest1:
				// The quest steps do not call NextStep after the battle. They save the following
				// step and reload MyPageController, passing the battle's parameter only for
				// Quest2.
				StartQuest(FirstTutorialQuestId, _ => SaveStepAndJumpToMyPage(TutorialStep.Story1));
				break;

			case TutorialStep.Story1:
				PlayStory(2, _ => ChangeStep(TutorialStep.Opening, TutorialStep.Story2));
				break;

			case TutorialStep.Opening:
				ShowMoviePage("opening.mp4", ScreenOrientation.LandscapeLeft, false, _ => ChangeStep(TutorialStep.Story2));
				break;

			case TutorialStep.Story2:
				PlayStory(3, _ => ChangeStep(TutorialStep.MyPage));
				break;

			case TutorialStep.MyPage:
				ShowMyPage(true, _ => ChangeStep(TutorialStep.AreaSelect));
				break;

			case TutorialStep.AreaSelect:
				ShowPage<ChapterAreaSelectPage>("Quest/Prefabs", "MainStoryChapterAreaSelect", _ => ChangeStep(TutorialStep.StageSelect));
				break;

			case TutorialStep.StageSelect:
				ShowPage<StageSelectPage>("Quest/Prefabs", "StageSelect", _ => ChangeStep(TutorialStep.Quest2));
				break;

			case TutorialStep.Quest2:
				StartQuest(SecondTutorialQuestId, parameter => SaveStepAndJumpToMyPage(TutorialStep.EndingTalk, parameter));
				break;

			case TutorialStep.EndingTalk:
				ShowMyPage(false, _ => ChangeStep(TutorialStep.Finished));
				break;

			case TutorialStep.Finished:
				OnTutorialFinished();
				break;
		}
	}

	/// <summary>
	/// (チュートリアル終了後の)ロビーに遷移する時のイベント
	/// </summary>
	void OnTutorialFinished()
	{
		AchievementHelper.UnlockTutorialAchievement();

		// ログインボーナス補充の可能性がある為、遷移前にAPIを叩き、APIが終わったら遷移する
		var promise = SingletonMonoBehaviour<UserService>.Instance.CheckLoginBonus();
		// The MyPage lookup waits for the login bonus check to finish, then searches under
		// L2Object by name.
		promise.Done(() =>
		 {
			 var page = Page.manager.L2Object.transform.FindComponent<MyPage>("MyPage");
			 page.OnTutorialFinished();
		 });
	}

	#endregion

	#region Private

	/// <summary>
	/// Observable.Create defers the request until subscription, so each resubscription from
	/// OnErrorRetry in SaveStep sends a fresh request.
	/// </summary>
	IObservable<TutorialUpdateResponse> RequestTutorialUpdate(TutorialStep step)
	{
		return Observable.Create<TutorialUpdateResponse>(observer =>
		{
			var request = new TutorialUpdateRequest();
			request.TutorialStep = (int)step;
			return Requester.StartWithAsObservable<TutorialUpdateResponse>(request).Subscribe(observer);
		});
	}

	Page ShowPage<T>(string path, string name, Action<T> completion) where T : Page
	{
		// インスタンス作成
		var page = InstantiatePage<T>(path, name);

		// ページ遷移完了時のイベント登録
		// ここで呼ばれるとLoadingが解除される
		Action<T> _completion = _page =>
		{
			// Only pages opened through this method set BeforePage. Once one has completed,
			// LoadingParam switches from Scene to Default.
			BeforePage = _page;
			completion(_page);
		};

		// ルートで表示されたら更に下層に遷移させる
		Page.GoToRootPage<T>(page).Subscribe(_page =>
		{
			// The completion is registered only once GoToRootPage emits the page.
			_page.RegisterTransition<T>(_completion);

			// ロビーコントローラに戻った時に呼ばれるメソッド
			_page.PrepareTutorial();
		});

		return page;
	}

	/// <summary>
	/// ホームの表示
	/// </summary>
	public Page ShowMyPage(bool isFirst, Action<MyPage> completion)
	{
		// インスタンス作成
		var page = InstantiatePage<MyPage>("MyPage/Prefabs", "MyPage");	
		
		// ページ遷移完了時のイベント登録
		// ここで呼ばれるとLoadingが解除される
		Page.GoToRootPage<MyPage>(page).Subscribe(_page =>
		{
			// Unlike ShowPage, this helper hides the loading screen itself and activates the page
			// object directly below.
			_page.RegisterTransition<MyPage>(completion);
			// isFirst is true for the MyPage step and false for EndingTalk.
			_page.PrepareTutorial(isFirst);
			// ロード解除
			SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
		});
		page.gameObject.SetActive(true);
		return page;
	}

	/// <summary>
	/// リザルトの表示
	/// </summary>
	public Page ShowResultPage(Dictionary<string, object> parameter, Action<QuestResultPage> completion)
	{
		// インスタンス作成
		var page = InstantiatePage<QuestResultPage>("Quest/Prefabs", "NewQuestResultPanel");

		// ページ遷移完了時のイベント登録
		// ここで呼ばれるとLoadingが解除される
		Page.GoToRootPage<QuestResultPage>(page).Subscribe(_page =>
		{
			_page.RegisterTransition<QuestResultPage>(completion);
			_page.Prepare(parameter);
		});

		return page;
	}

	/// <summary>
	/// ムービー表示
	/// </summary>
	public Page ShowMoviePage(string fileName, ScreenOrientation orientation, bool isCancel, Action<OpeningMoviePage> completion, GameObject rootUIObject = null)
	{
		// インスタンス作成
		var page = InstantiatePage<OpeningMoviePage>("Tutorial/Prefabs", "OpeningMoviePanel", CommonUI.Instance.Popup.gameObject);

		// ページ遷移完了時のイベント登録
		// ここで呼ばれるとLoadingが解除される
		Page.GoToRootPage<OpeningMoviePage>(page).Subscribe(_page =>
		{
			// Prepare receives the movie file, screen orientation and cancel flag; both calls in
			// NextStep pass false for isCancel.
			_page.RegisterTransition<OpeningMoviePage>(completion);
			_page.Prepare(fileName, orientation, isCancel);
		});

		return page;
	}

	/// <summary>
	///  ページインスタンスの生成
	/// </summary>
	T InstantiatePage<T>(string path, string name,  GameObject rootUIObject = null) where T : Page
	{
		// ページのインスタンス作成
		var anchor = new Page.Anchor(0, 0, 0, 0);
		// A null rootUIObject falls back to Page.manager.L2Object, and the anchor has all four
		// values at zero.
		var pageTransform = Page.PreparePrefab(path, name, rootUIObject != null ? rootUIObject : Page.manager.L2Object, anchor, false);
		var page = pageTransform.GetComponent<T>();

		return page;
	}

	
	MyPageStoryPage PlayStory(int storyId, Action<MyPageStoryPage> completion)
	{
		// ホーム背景の非表示
		if(Page.manager != null)
		{
			// The home background and BackgroundManager are hidden only when a page manager
			// exists.
			Page.manager.HomeBackgroundTransform.gameObject.SetActive(false);
			SingletonMonoBehaviour<BackgroundManager>.Instance.Hide(false);
		}

		// インスタンス作成
		var page = InstantiatePage<MyPageStoryPage>("Tutorial/Prefabs", "MyPageStoryPanel");

		// ページ遷移完了時のイベント登録
		// ここで呼ばれるとLoadingが解除される
		Page.GoToRootPage<MyPageStoryPage>(page).Subscribe(_page =>
		{
			_page.RegisterTransition<MyPageStoryPage>(completion);
			// NextStep passes story 2 for Story1 and story 3 for Story2.
			_page.Prepare(storyId);

			// ロード解除
			SingletonMonoBehaviour<LoadingManager>.Instance.Hide();
		});

		return page;
	}

	/// <summary>
	/// チュートリアルのクエスト開始
	/// </summary>
	void StartQuest(int questId, Action<Dictionary<string, object>> completion)
	{
		// No friend is used (id 0), and the player's current party is sent.
		var friendId = 0;
		var partyId = SingletonMonoBehaviour<UserService>.Instance.Player.PartyId;
		var request = QuestStartHelper.CreateRequest(friendId, questId, partyId, null);

		Requester.StartWith(request, SingletonMonoBehaviour<TutorialService>.Instance.LoadingParam).Done(res =>
		{
			var response = (QuestStartResponse)res;

			// リクエストを元にredeployを生成する関係で先にリクエストし、intervalを作成する必要がある
			QuestStartHelper.UpdateFromResponse(request, response);

			// response には partyList が含まれて居ない為、Request に含まれるParamsを使い join したパーティ配置情報を作り渡す
			// 実際のバトルコントローラでもAPIで確定したバトルストリングスを受け取るので、ここではパラメータを渡しシミュレート準備が整うまでのローディングを実行する
			var parameter = QuestStartHelper.CreateTutorialParameter(request, response, completion);

			// Scene loading is shown before the switch. The cast requires the current controller
			// to be a MyPageController and throws InvalidCastException otherwise.
			SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingManager.Param.Scene);

			((MyPageController)SingletonMonoBehaviour<LocateService>.Instance.GetCurrentController()).SwitchBattle(parameter);
		}).Fail(res =>
		{
			// On failure the step is unchanged, so NextStep runs StartQuest again for the same
			// quest.
			NextStep();
		});
	}

	#endregion

	#region Message Window

	/// <summary>
	/// メッセージウインドウ表示
	/// </summary>
	public IObservable<UniRx.Unit> ShowMessageWindow(TutorialMessageId messageId, MessageWindowPosition position)
	{
		// メッセージIdを元にメッセージを抽出
		var targetMessages = messages.Where(message => message.ScenarioId == (int)messageId).ToList();
		// Requires messages from one of the Prepare overloads that take a response. A messageId
		// with no matching ScenarioId yields an empty list.
		return SingletonMonoBehaviour<MessageWindowService>.Instance.Play(targetMessages, position);
	}

	#endregion

	#region Turn

	/// <summary>
	/// ターンリストと味方ユニットの待機時間をターンに乗っているユニットから合わせる
	/// </summary>
	public void ApplyWaitTimeFromTurns()
	{
		// Copies each turn's WaitTime onto its unit, so unit wait times match the turn list, for
		// example after GetTutorialTurns builds a scripted list.
		foreach (var turn in BattleManager.Instance.TurnManager.TurnList)
		{
			var unit = turn.GetUnit();
			unit.SetWaitTime(turn.WaitTime);
		}
	}

	#endregion

	#region Normal Battle

	/// <summary>
	/// ハル以外の敵対心を0にする
	/// </summary>
	public void CollectHateInHaru(bool isEnable)
	{
		foreach (var unit in BattleManager.Instance.Battle.HeroParty.AssignedUnits)
		{
			if (isEnable)
			{
				// With isEnable true, every hero except the one whose MasterId is HARU_ID gets
				// zero base hate; false clears the flag on all heroes.
				unit.IsBaseHateZero = unit.MasterId != TutorialBattleBase.HARU_ID;
			}
			else
			{
				unit.IsBaseHateZero = false;
			}
		}
	}

	/// <summary>
	/// ヒーローチームのHPを全部回復させる
	/// </summary>
	public void CureHeroUnits()
	{
		foreach (var unit in BattleManager.Instance.Battle.HeroParty.AssignedUnits)
		{
			// Both the displayed gauge and the actual HP are set to the current maximum.
			unit.GaugeHp = unit.CurrentHp = unit.CurrentMaxHp;
		}
	}

	#endregion

	#region SimulatorSkipQuest

	/// <summary>
	/// チュートリアルで利用する、チュートリアルに必要な分のユニット情報を作成
	/// </summary>
	public List<BattleUnit> GetTutorialUnits()
	{
		if (step == TutorialStep.Quest1)
		{
			var heroUnits = new List<BattleUnit>();
			// Quest1 uses a fixed six-slot layout: unitList[0] first, unitList[5] last, dummies
			// between. unitList therefore needs at least six entries.
			heroUnits.Add(new BattleHeroUnit(unitList[0]));
			heroUnits.Add(BattleUnit.Dummy);
			heroUnits.Add(BattleUnit.Dummy);
			heroUnits.Add(BattleUnit.Dummy);
			heroUnits.Add(BattleUnit.Dummy);
			heroUnits.Add(new BattleHeroUnit(unitList[5]));
			return heroUnits;
		}

		if (step == TutorialStep.Quest2)
		{
			// Quest2 converts every prepared unit, then applies TakeWithPadding with
			// Party.MEMBERS_MAX and BattleUnit.Dummy.
			return unitList
				.Select(unit => (BattleUnit)new BattleHeroUnit(unit))
				.TakeWithPadding(Party.MEMBERS_MAX, BattleUnit.Dummy)
				.ToList();
		}

		// Steps other than Quest1 and Quest2 get null.
		return null;
	}

	/// <summary>
	/// チュートリアルで利用する、チュートリアルに必要な分のターン情報を作成(スキップ用)
	/// </summary>
	public List<Turn> GetTutorialTurns(UnitManager unitManager, int waveIndex)
	{
		var heroUnits = unitManager.HeroParty.AssignedUnits;
		var monsterUnits = unitManager.MonsterParty.AssignedUnits;

		// すべての待機時間を0にする
		foreach (var unit in heroUnits)
		{
			// Wait times are reset to zero before any list is built, even when null is returned
			// for an unscripted wave or step.
			unit.Unit.SetWaitTime(0);
		}
		foreach (var monster in monsterUnits)
		{
			monster.Unit.SetWaitTime(0);
		}

		if (step == TutorialStep.Quest1)
		{
			if (waveIndex == 0)
			{
				var turns = new List<Turn>();
				// In each Quest1 wave, the heroes get smaller values (1000, 3000) than the enemy's
				// 100000. Waves 0 and 2 put hero 0 first; wave 1 swaps the two heroes.
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 1000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 3000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 100000));
				return turns;
			}

			else if (waveIndex == 1)
			{
				var turns = new List<Turn>();
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 1000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 3000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 100000));
				return turns;
			}

			else if (waveIndex == 2)
			{
				var turns = new List<Turn>();
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 1000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 3000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 100000));
				return turns;
			}
		}

		if (step == TutorialStep.Quest2)
		{
			// 順当に行けばやられるはずだが、やられないかもしれないので、味方2回行動
			if (waveIndex == 0)
			{
				var turns = new List<Turn>();
				// All six hero slots are referenced, so the party must have at least six assigned
				// units, or ElementAt throws.
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 1000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 2000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(2), 3000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(3), 4000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(4), 5000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(5), 6000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 100000));
				return turns;
			}
			// ここでハルが死ぬ前提
			else if (waveIndex == 1)
			{
				var turns = new List<Turn>();
				// Only hero 0 (100) and the enemy (200) get small values; the other five heroes
				// are pushed to 100000000.
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 100));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 200));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 100000000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(2), 100000000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(3), 100000000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(4), 100000000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(5), 100000000));
				return turns;
			}
			// ハロウィンのセリフを読み込むために全滅させる。
			else if (waveIndex == 2)
			{
				var turns = new List<Turn>();
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(0), 1000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(1), 2000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(2), 3000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(3), 4000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(4), 5000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Hero, heroUnits.ElementAt(5), 6000));
				// This wave needs at least three monsters, and all three share the value 7000.
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(0), 7000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(1), 7000));
				turns.Add(Turn.GenerateUnitTurn(TurnType.Enemy, monsterUnits.ElementAt(2), 7000));
				return turns;
			}
		}
		
		// Any other step or wave index returns null.
		return null;
	}

	#endregion

	#region SimulatorSkipStory

	public void SaveStepAndJumpToMyPage(TutorialStep step)
	{
		// Overload without battle parameters, used after Quest1.
		SaveStepAndJumpToMyPage(step, null);
	}

	public void SaveStepAndJumpToMyPage(TutorialStep step, Dictionary<string, object> parameter)
	{
		// AddTo(this) disposes the subscription when this component is destroyed, so the
		// controller switch does not run if the service goes away before the save completes.
		SaveStep(step).Subscribe(_ =>
		{
			SingletonMonoBehaviour<LoadingManager>.Instance.Show(LoadingType.Scene);
			// Switches to MyPageController and unloads the current one, passing parameter (null
			// after Quest1).
			AppController.SwitchAndUnloadController("MyPageController", parameter, null);
		}).AddTo(this);
	}

	#endregion
}
