/*
 * Shared helpers for scripted battle tutorials. Each subclass implements Run as a coroutine and
 * reaches the battle subsystems through the BattleManager passed to the constructor. The
 * IEnumerator helpers wrap UniRx streams with ToYieldInstruction, so Run can yield them one after
 * another. The Wait...AsObservable helpers use Observable.Create, so they pause turns and show a
 * tap guide only when subscribed. Each then emits one value: from the next chain-turn exit, or for
 * the sphere helper from the next sphere activation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using UniRx;

public abstract class TutorialBattleBase
{
	public static readonly int HARU_ID = 131;
	public static readonly int LOOP_COUNT = 3;

	public BattleManager Manager { get; private set; }
	/// <summary>
	/// These accessors read through Manager on every call, so they see whatever the manager
	/// currently holds rather than a snapshot taken at construction.
	/// </summary>
	public TurnManager TurnManager { get { return Manager.TurnManager; } }
	public UnitManager UnitManager { get { return Manager.UnitManager; } }
	public SphereManager SphereManager { get { return Manager.SphereManager; } }
	public ComboManager ComboManager { get { return Manager.ComboManager; } }
	public GuardManager GuardManager { get { return Manager.GuardManager; } }
	public BattleUILayer UILayer { get { return Manager.UILayer; } }

	public Battle Battle { get { return Manager.Battle; } }

	public TutorialBattleBase(BattleManager manager)
	{
		Manager = manager;
	}

	public abstract IEnumerator Run();

	protected void DisableButtons()
	{
		UILayer.Header.MenuButton.isEnabled = false;
		UILayer.Header.AutoButton.Button.isEnabled = false;
	}

	protected void SetUnitInvincible(bool isInvincible)
	{
		// Only units in LiveUnits at the time of the call are changed. Calling again with false
		// clears the flag only on units still alive then.
		foreach (var unit in UnitManager.HeroParty.LiveUnits) unit.Unit.IsGuts = isInvincible;
		foreach (var unit in UnitManager.MonsterParty.LiveUnits) unit.Unit.IsGuts = isInvincible;
	}


	protected IEnumerator ShowTutorialMessage(TutorialMessageId messageId)
	{
		// Defaults the window to the bottom of the screen.
		return ShowTutorialMessage(messageId, MessageWindowPosition.Bottom);
	}
	protected IEnumerator ShowTutorialMessage(TutorialMessageId messageId, MessageWindowPosition windownPosition)
	{
		return SingletonMonoBehaviour<TutorialService>.Instance.ShowMessageWindow(messageId, windownPosition).ToYieldInstruction();
	}
	protected IEnumerator FocusAttackButton()
	{
		var button = UILayer.Footer.TurnOverlay.AttackButton;
		// Take(1) completes the stream after the first tap on the guide, and ToYieldInstruction
		// finishes on completion. HideAndNotifyOnClick runs the button's onClick handlers and then
		// hides the guide.
		return TutorialUtility.ShowTapGuide(button.transform, 180.0f)
			.Take(1)
			.Do((TutorialGuide guide) =>
			{
				guide.HideAndNotifyOnClick();
			}).ToYieldInstruction();
	}
	protected IEnumerator FocusSkillButton()
	{
		var button = UILayer.Footer.TurnOverlay.SkillButton;
		return TutorialUtility.ShowTapGuide(button.transform, 180.0f)
			.Take(1)
			.ForEachAsync((TutorialGuide guide) =>
			{
				guide.HideAndNotifyOnClick();
			}).ToYieldInstruction();
	}
	protected IEnumerator FocusWaitButton()
	{
		var button = UILayer.Footer.TurnOverlay.WaitButton.button;
		return TutorialUtility.ShowTapGuide(button.transform, 180.0f)
			.Take(1)
			.ForEachAsync((TutorialGuide guide) =>
			{
				guide.HideAndNotifyOnClick();
			}).ToYieldInstruction();
	}

	protected IObservable<ChainResult> WaitAttackChainAsObservable()
	{
		return Observable.Create<ChainResult>(observer =>
			{
				// Turns are paused before the guide appears, so the tutorial waits for the
				// player's tap.
				TurnManager.Pause(true);
				//Attackボタンにガイド座標表示
				var button = UILayer.Footer.TurnOverlay.AttackButton;
				TutorialUtility.ShowTapGuide(button.transform, 180.0f)
					.Take(1)
					.Subscribe((TutorialGuide guide) =>
					{
						guide.HideAndNotifyOnClick();
					});

				return TurnManager.OnExitChainTurn()
					.Take(1)
					.Select((int _) =>
					{
						// Emits the result of the first chain in the previous combo, so ChainList
						// must hold at least one entry when the chain turn exits.
						return ComboManager.PreviousCombo.ChainList[0].Result;
					})
					.DoOnTerminate(() => TutorialUtility.HideTapGuide())
					.Subscribe(observer);
			});
	}

	protected IObservable<ChainResult> WaitSkillChainAsObservable()
	{
		return Observable.Create<ChainResult>(observer =>
			{
				TurnManager.Pause(true);
				//Skillボタンにガイド座標表示
				var button = UILayer.Footer.TurnOverlay.SkillButton;
				TutorialUtility.ShowTapGuide(button.transform, 180.0f)
					.Take(1)
					.Subscribe((TutorialGuide guide) =>
					{
						guide.HideAndNotifyOnClick();
					});

				return TurnManager.OnExitChainTurn()
					.Take(1)
					.Select((int _) =>
					{
						return ComboManager.PreviousCombo.ChainList[0].Result;
					})
					.DoOnTerminate(() => TutorialUtility.HideTapGuide())
					.Subscribe(observer);
			});
	}

	protected IObservable<int> WaitAttackChainMultipleAsObservable(int repeat = 1)
	{
		return Observable.Create<int>(observer =>
			{
				TurnManager.Pause(true);
				//Attackボタンにガイド座標表示
				var button = UILayer.Footer.TurnOverlay.AttackButton;
				TutorialUtility.ShowTapGuide(button.transform, 180.0f)
					.Take(repeat)
					.Subscribe((TutorialGuide guide) =>
					{
						guide.NotifyOnClick();
					});

				return TurnManager.OnExitChainTurn()
					.Take(1)
					.Select((int _) =>
					{
						// Emits how many chains the finished combo held, for example 3 after three
						// taps.
						return ComboManager.PreviousCombo.ChainCount;
					})
					.DoOnTerminate(() => TutorialUtility.HideTapGuide())
					.Subscribe(observer);
			});
	}
	protected IObservable<UniRx.Unit> WaitSphereActivateAsObservable()
	{
		return Observable.Create<UniRx.Unit>(observer =>
			{
				TurnManager.Pause(false);
				//Sphereアイコンにガイド座標表示
				var iconAnchorTransform = UILayer.Footer.SphereIconList.FindIconAnchorTransform(0);
				TutorialUtility.ShowTapGuide(iconAnchorTransform.transform, 180.0f)
					.Take(1)
					.Subscribe((TutorialGuide guide) =>
					{
						guide.NotifyOnClick();
					});

				return SphereManager.OnSphereActivatedAsObservable()
					.Take(1)
					.DoOnTerminate(() => TutorialUtility.HideTapGuide())
					.Subscribe(observer);
			});
	}

	protected IObservable<GuardResult> WaitGuardAsObservable()
	{
		return Observable.Create<GuardResult>(observer =>
			{
				//Guardボタンにガイド座標表示
				var target = UILayer.Footer.GuardOverlay.transform;
				TutorialUtility.ShowTapGuide(target, 180.0f)
					.Take(1)
					.Subscribe((TutorialGuide guide) =>
					{
						// A tap presses the GuardOverlay on the bound transform, if it has one,
						// and then hides the guide without invoking any button.
						var guardOverlay = guide.bindTransform.GetComponent<GuardOverlay>();
						if (guardOverlay != null)
						{
							guardOverlay.OnPress(true);
						}
						guide.Hide();
					});

				return TurnManager.OnExitChainTurn()
					.Take(1)
					.Select(_ => GuardManager.LatestResult)
					.DoOnTerminate(() => TutorialUtility.HideTapGuide())
					.Subscribe(observer);
			});
	}


	protected IEnumerator FocusTurnOrder()
	{
		var orderedTurns = TurnManager.TurnList;
		// Points at the first navigation item after ordering the header's turn order by TurnList,
		// so at least one item must exist.
		var orderNav = UILayer.Header.turnOrder.OrderByTurns(orderedTurns).First();
		var target = orderNav.navSprite.transform;
		return TutorialUtility.ShowTapGuide(target, 0.0f)
			.Take(1)
			.ForEachAsync((TutorialGuide guide) =>
			{
				guide.HideAndNotifyOnClick();
			})
			.ToYieldInstruction();
	}

	protected IEnumerator FocusTransform(Transform focusTransform, float angle = 0.0f)
	{
		return TutorialUtility.ShowTapGuide(focusTransform, angle)
			.Take(1)
			.ForEachAsync((TutorialGuide guide) =>
			{
				guide.HideAndNotifyOnClick();
			})
			.ToYieldInstruction();
	}

	protected IEnumerator WaitWaveStart()
	{
		yield return TurnManager.OnEnterWave()
			.Take(1)
			.ToYieldInstruction();
	}

	protected IEnumerator WaitTurnSync()
	{
		// Skip(1) discards the first value delivered after subscribing, so this waits for the next
		// change of SyncTurnId.
		yield return TurnManager.SyncTurnId
			.Skip(1)
			.Take(1)
			.ToYieldInstruction();
	}

	protected IEnumerator WaitExitTurn()
	{
		return TurnManager.OnExitChainTurn()
			.Take(1)
			.ToYieldInstruction();
	}

	protected void RecoverHeroHp()
	{
		foreach(var unit in Battle.HeroParty.LiveUnits)
		{
			// Every hero alive at the time of the call is set back to its current maximum HP.
			unit.CurrentHp = unit.CurrentMaxHp;
		}
	}

	protected static bool IsLastLoop(int index)
	{
		// With LOOP_COUNT 3, indexes 0 and 1 return false and any index of 2 or more returns true.
		return index >= LOOP_COUNT - 1;
	}
}
