/*
 * Runs an enemy unit's turn. On entry it shows the unit markers, then either skips the turn for an
 * ailment or plays a camera close-up and blink before HeadQuarter is asked for the enemy action.
 */
using UnityEngine;
using System.Collections;
using UniRx;

public class EnemyUnitTask : UnitActionTask {

	public override void OnEnter(Turn turn) {
		this.UnitManager.ShowMarker(true);
		this.TurnManager.TargetManager.HideMarker();
		
		Ailment ailment = SourceUnit.Ailment.CheckTurnSkip();
		if ( ailment != null ) {
			SkipTurnByAilment(ailment);
			return;
		}

		// The coroutine is tied to this component's lifetime, so destroying the component stops
		// the close-up.
		Observable.FromCoroutine(() => OnEnterCoroutine())
			.Subscribe()
			.AddTo(this);
	}

	IEnumerator OnEnterCoroutine() {
		yield return CloseUpCoroutine();
		ExecuteEnemyAction();
	}

	IEnumerator CloseUpCoroutine() {
		var cameraManager = BattleManager.BattleCamera;
		var toPosition = SourceUnit.transform.position;
		yield return cameraManager.ZoomTo(toPosition, 0.8f, 0.5f).ToYieldInstruction();

		yield return SourceUnit.Animation.BlinkObservable(duration: 0.09f, count: 2, color: new Color(1, 1, 1, 0.8f)).ToYieldInstruction();

		yield return cameraManager.ZoomToDefault(0.5f).ToYieldInstruction();
	}
	
	void ExecuteEnemyAction() {
		// Only the side that controls the unit sends the action; otherwise DoAction is not called
		// and the state stays as it was.
		if ( !SourceUnit.Unit.IsControllable ) {
			return;
		}
		DoAction(() => {
			HeadQuarter.ExecuteEnemyAction(CurrentTurn);
			return true;
		});
	}

	public override void OnExit() {
	}
}
