/*
 * Base for unit-driven tasks. It finds its UnitActor, gates manual and auto actions on the auto
 * flag, readiness and control, and runs actions through DoAction.
 */
using UnityEngine;
using System;
using UniLinq;
using UniRx;

public class UnitActionTask : ActionTask {

	UnitActor sourceUnit;
	public UnitActor SourceUnit {
		get {
			return sourceUnit ?? (sourceUnit = GetComponent<UnitActor>());
		}
	}
	
	public int DefaultCountTime {
		get {
			// Example: speed 200 gives 55; speed 300 would be negative, so the result is 1.
			return Mathf.Max(255 - SourceUnit.Unit.Speed, 1);
		}
	}
	
	public override bool IsValid {
		get { return SourceUnit.Unit.IsLive; }
	}

	public override bool IsControllable {
		get { return SourceUnit.Unit.IsControllable; }
	}
	
	protected virtual void Awake() {
	}

	protected bool CanManualAction() {
		if ( IsAuto ) {
			return false;
		}

		return CheckActionCommon();
	}

	protected bool CanAutoAction() {
		if ( !IsAuto ) {
			return false;
		}

		return CheckActionCommon();
	}

	protected bool CheckActionCommon() {
		if ( !IsReady ) {
			return false;
		}
		
		if ( !SourceUnit.IsControllable ) {
			return false;
		}

		return true;
	}
	
	protected void DoAction(Func<bool> action) {
		ActionTask.State oldState = this.state;
		// State goes to Waiting before the action runs, so IsReady checks fail during it; a false
		// result restores the old state.
		this.state = State.Waiting;
		bool result = action();
		if ( !result ) {
			this.state = oldState;
		}
	}

	protected void SkipTurnByAilment(Ailment ailment) {
		this.DoAction(() => {
			Turn turn = CurrentTurn;
			HeadQuarter.ExecuteSkipAction(turn, ailment);
			return true;
		});
	}
}
