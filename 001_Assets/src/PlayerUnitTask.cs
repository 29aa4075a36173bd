/*
 * Handles a player unit's turn. Entering shows the markers. In multiplayer it then starts a
 * countdown that forces an attack when time runs out; in single play it runs the auto action if
 * auto is on. The manual Execute methods and the auto path pass CanManualAction or CanAutoAction
 * and then go through DoAction, which moves the task to Waiting before HeadQuarter prepares the
 * action. Awake subscribes to chain expiry and owner changes, so the task can leave or restart
 * itself without player input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniLinq;

public class PlayerUnitTask : UnitActionTask {

	public static float TIME_LIMIT_SECONDS = 10.0f;

	public BattlePlayer OwnerPlayer {
		get { return SourceUnit.Unit.OwnerPlayer; }
	}

	/// <summary>
	/// Chain expiry calls ExitTask(null), which makes the base class stop the chain for the
	/// previous turn; the filter limits this to this task's own pending chain turn.
	/// </summary>
	void Awake() {
		// 連携終了(選択時間切れ)
		ComboManager.Instance.OnChainExpireAsObservable()
			.Where(chain => this.IsChainReady && chain.NextTurnId == CurrentTurnId && this.SourceUnit.IsControllable)
			.Subscribe(chain => {
				TurnManager.HideTurnMarker();
				TurnManager.HideWaitNavi();
				this.ExitTask(null);
			})
			.AddTo(this);

		// 自分のユニットを他人に渡された
		this.Battle.UnitStore.OnChangeUnitOwner()
			.Where(unit => unit.IsControllable && unit == SourceUnit.Unit)
			.Subscribe(_ => OnChangeUnitOwner())
			.AddTo(this);
	}

	public void ExecuteAttack() {
		if ( !CanManualAction() ) {
			return;
		}
		DoAction(() => DoAttack(true));
	}

	/// <summary>
	/// Chaining is requested only when the caller allows it and CheckChain agrees; the auto path
	/// always passes false.
	/// </summary>
	bool DoAttack(bool isChainable) {
		bool isChain = isChainable && CheckChain();
		BattleUnit targetUnit = ChoiceTargetUnit();
		HeadQuarter.PrepareAttack(CurrentTurn, targetUnit, isChain);
		return true;
	}

	public void ExecuteSkill() {
		if ( !CanManualAction() ) {
			return;
		}
		DoAction(() => DoSkill(true));
	}

	bool DoSkill(bool isChainable) {
		bool isChain = isChainable && CheckChain();
		BattleUnit targetUnit = ChoiceTargetUnit();
		HeadQuarter.PrepareSkill(CurrentTurn, targetUnit, isChain);
		return true;
	}

	public void ExecuteWait() {
		if ( !CanManualAction() ) {
			return;
		}
		if ( IsChainReady ) {
			return;
		}
		DoAction(() => {
			HeadQuarter.ExecuteWaitAction(CurrentTurn);
			return true;
		});
	}

	public void ExecuteSphereActivate(Sphere sphere) {
		if ( IsAuto ) {
			return;
		}
		if ( !IsReady ) {
			return;
		}
		if ( IsChainReady ) {
			return;
		}
		SphereManager.Instance.Activate(sphere, SourceUnit);
	}

	void ExecuteAutoAction() {
		if ( !CanAutoAction() ) {
			return;
		}
		DoAction(() => { 
			// The lambda returns true at once, so the task stays Waiting while the coroutine runs
			// on.
			StartCoroutine(ExecuteAutoActionCoroutine());
			return true;
		});
	}

	IEnumerator ExecuteAutoActionCoroutine() {
		if ( Battle.UserConfiguration.AutoSphere && SphereManager.CanActivate ) {
			// Ready spheres are copied to an array first, then activated in turn with a one-frame
			// wait after each.
			var spheres = Battle.SphereStore.Local.SphereList.Where(sphere => sphere.IsReady).ToArray();
			foreach ( var sphere in spheres ) {
				SphereManager.Activate(sphere, SourceUnit);
				yield return Observable.TimerFrame(1).ToYieldInstruction();
			}
		}
		if ( Battle.UserConfiguration.AutoSkill && SourceUnit.Unit.CanExecuteSkill ) {
			DoSkill(isChainable: false);
		}
		else {
			DoAttack(isChainable: false);
		}
	}

	public void OnChangeAuto(bool isAuto) {
		this.IsAuto = isAuto;
		if ( this.IsAuto ) {
			ExecuteAutoAction();
		}
	}

	/// <summary>
	/// A fresh turn (PreviousTurnId 0) may always start a chain; a chained turn asks ComboManager
	/// whether the chain continues.
	/// </summary>
	bool CheckChain() {
		if ( PreviousTurnId == 0 ) {
			return true;
		}
		return ComboManager.Instance.CheckChain(CurrentTurnId);
	}

	bool BeginTurnEnter() {
		this.SourceUnit.Unit.ValidateOwner();

		this.SourceUnit.Animation.BlinkObservable(duration: 0.09f, count: 1, color: new Color(1, 1, 1, 0.8f))
			.Subscribe()
			.AddTo(this);

		Ailment ailment = SourceUnit.Ailment.CheckTurnSkip();
		if ( ailment != null ) {
			SkipTurnByAilment(ailment);
			return false;
		}

		return true;
	}

	public override void OnEnter(Turn turn) {
		if ( !BeginTurnEnter() ) {
			return;
		}

		this.SourceUnit.MoveFrontLayer();
		TurnManager.ShowTurnMarker(SourceUnit);
		TurnManager.ShowWaitNavi(ComputeWaitIndex(turn));
		this.UnitManager.ShowMarker(true);
		TargetManager.Unlock();
		TargetManager.ShowMarker();
		SourceUnit.Unit.SetReady();

		this.PreviousTurnId = 0;
		// In multiplayer the time limit applies even when auto is on; auto runs directly on entry
		// only in single play.
		if ( this.Battle.IsMulti ) {
			CountDownTimeLimit();
		}
		else if ( IsAuto ) {
			ExecuteAutoAction();
		}
	}

	public override void OnChainEnter(TurnActionCommand previousCommand) {
		if ( !BeginTurnEnter() ) {
			return;
		}

		SourceUnit.MoveFrontLayer();
		TurnManager.ShowTurnMarker(SourceUnit);
		PreviousTurnId = previousCommand.TurnId;
		SourceUnit.Unit.SetReady();
	}

	public override void OnExit() {
	}

	/// <summary>
	/// ターンマーカーのウエィトナビ位置を計算する.
	/// </summary>
	/// <returns>The wait index.</returns>
	/// <param name="turn"></param>
	int ComputeWaitIndex(Turn turn) {
		// Example: turn.WaitTime 100 and a computed wait of 30 give 130; the turn with the largest
		// WaitTime below 130 is found, and its index in TurnList is returned as the navi position.
		int waitTime = BattleUtil.ComputeWaitTime(turn.GetActor().Unit, true);
		int computedWaitTime = turn.WaitTime + waitTime;
		List<Turn> turnList = TurnManager.TurnList;
		Turn beforeTurn = turnList.OrderByDescending(_turn => _turn.WaitTime).First(_turn => _turn.WaitTime < computedWaitTime);
		return this.TurnManager.TurnList.ToList().FindIndex(_turn => _turn.Id == beforeTurn.Id);
	}

	void CountDownTimeLimit() {
		// Completion of the countdown forces ExecuteAttack; the subscription sits in cancel, so
		// ExitTask or an owner change clears it first.
		Observable.FromCoroutine(() => CountDownTimeLimitCoroutine())
			.Subscribe(_ => ExecuteAttack())
			.AddTo(cancel);
	}

	IEnumerator CountDownTimeLimitCoroutine() {
		float deltaTime = 0;
		float startTime = BattleTime.realtimeSinceStartup;
		while ( deltaTime < TIME_LIMIT_SECONDS ) {
			// Elapsed and remaining time are both clamped at zero, so the footer never shows a
			// negative value.
			deltaTime = Mathf.Max(BattleTime.realtimeSinceStartup - startTime, 0);
			float time = Mathf.Max(TIME_LIMIT_SECONDS - deltaTime, 0);
			UILayer.Footer.MultiFooter.SetTimeLimit(OwnerPlayer.playerIndex, time);
			yield return null;
		}
		UILayer.Footer.MultiFooter.HideTimeLimit();
	}

	void OnChangeUnitOwner() {
		switch ( state ) {
		// Still Ready: the countdown is cleared and entry is rerun, so the new owner starts fresh;
		// a pending chain turn is dropped instead.
		case State.Ready:
			this.cancel.Clear();
			OnEnter(CurrentTurn);
			break;
		case State.ChainReady:
			ExitTask(null);
			break;
		default:
			break;
		}
	}

	protected BattleUnit ChoiceTargetUnit() {
		// The owner's chosen target is used when it has HP left; otherwise ChoiceAutoTargetUnit
		// picks one from the enemy party.
		var targetUnit = TargetManager.GetPlayerTargetUnit(SourceUnit.Unit.OwnerPlayer.playerIndex);
		if ( targetUnit != null && targetUnit.Unit.CurrentHp > 0 ) {
			if ( targetUnit.Unit.CurrentHp > 0 ) {
				return targetUnit.Unit;
			}
			return ChoiceAutoTargetUnit(targetUnit.Unit);
		}
		return ChoiceAutoTargetUnit(null);
	}

	protected BattleUnit ChoiceAutoTargetUnit(BattleUnit targetUnit) {
		return SourceUnit.Unit.EnemyParty.AssignedUnits.ChoicePlayerTargetUnit<BattleUnit>(targetUnit);
	}
}
