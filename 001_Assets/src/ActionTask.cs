using UnityEngine;
using UniRx;

public class ActionTask : BattleMonoBehaviour {

	/// <summary>
	/// タスクの状態
	/// </summary>
	public enum State {
		/// <summary>
		/// タスクが割り当てられていない待機状態.
		/// </summary>
		Idle,

		/// <summary>
		/// タスクが開始された状態.
		/// </summary>
		Ready,

		/// <summary>
		/// 行動を継続できる状態.
		/// </summary>
		ChainReady,

		/// <summary>
		/// 行動が確定、実行中など.
		/// </summary>
		Waiting,
	}

	/// <summary>
	/// Gets the current turn identifier.
	/// </summary>
	/// <value>The current turn identifier.</value>
	public int CurrentTurnId { get; private set; }
	
	/// <summary>
	/// Gets the previous turn identifier.
	/// この行動が引継ぎ行動によるものでない場合は 0 を返す.
	/// </summary>
	/// <value>The previous turn identifier.</value>
	public int PreviousTurnId { get; protected set; }

	/// <summary>
	/// オートで起動されたタスクか
	/// </summary>
	/// <value><c>true</c> if is auto; otherwise, <c>false</c>.</value>
	public bool IsAuto { get; protected set; }

	/// <summary>
	/// 現在のタスクの状態
	/// </summary>
	protected ActionTask.State state;
	/// <summary>
	/// Idle after ExitTask; Ready or ChainReady after entry; Waiting once an action is committed.
	/// </summary>
	public ActionTask.State CurrentState {
		get { return state; }
	}
	
	/// <summary>
	/// 行動キャンセル時にクリアされるDisposable
	/// </summary>
	protected CompositeDisposable cancel = new CompositeDisposable();

	/// <summary>
	/// 現在行われているターンを返す. ターンが無い場合は null を返す.
	/// </summary>
	/// <value>The current turn.</value>
	public Turn CurrentTurn {
		get {
			return TurnManager.FindTurn(this.CurrentTurnId);
		}
	}

	/// <summary>
	/// 行動開始可能な状態か
	/// </summary>
	/// <value><c>true</c> if is ready; otherwise, <c>false</c>.</value>
	public bool IsReady {
		get {
			return state == State.Ready || state == State.ChainReady;
		}
	}

	/// <summary>
	/// 新規行動開始可能な状態か。引継ぎ行動開始では true にならない.
	/// </summary>
	/// <value><c>true</c> if is normal ready; otherwise, <c>false</c>.</value>
	public bool IsNormalReady {
		get {
			return state == State.Ready;
		}
	}

	/// <summary>
	/// 引継ぎ行動開始可能な状態か.
	/// </summary>
	/// <value><c>true</c> if this instance is chain ready; otherwise, <c>false</c>.</value>
	public bool IsChainReady {
		get {
			return state == State.ChainReady;
		}
	}
	
	/// <summary>
	/// 行動確定後、行動が終了するまで。
	/// </summary>
	/// <value><c>true</c> if is waiting; otherwise, <c>false</c>.</value>
	public bool IsWaiting {
		get {
			return state == State.Waiting;
		}
	}

	public void EnterTask(Turn turn) {
		this.CurrentTurnId = turn.Id;
		// Zero marks this entry as a fresh action rather than a chained one.
		this.PreviousTurnId = 0;
		this.IsAuto = this.Battle.Timer.IsAuto;
		// The state is set before OnEnter so overrides already see IsReady as true.
		this.state = State.Ready;
		this.OnEnter(turn);
	}

	public void ChainEnterTask(Turn turn, TurnActionCommand previousCommand) {
		this.CurrentTurnId = turn.Id;
		// Keeps the turn the chain came from, so ExitTask can stop that chain when it ends without
		// a command.
		this.PreviousTurnId = previousCommand.TurnId;
		this.IsAuto = this.Battle.Timer.IsAuto;
		this.state = State.ChainReady;
		this.OnChainEnter(previousCommand);
	}

	public void ExitTask(TurnActionCommand command) {
		// OnExit runs first so overrides still see the turn IDs and state before they are cleared.
		this.OnExit();
		// Captured now because PreviousTurnId is zeroed below but is still needed to stop the
		// chain.
		int previousTurnId = PreviousTurnId;
		this.state = State.Idle;
		this.IsAuto = false;
		this.CurrentTurnId = 0;
		this.PreviousTurnId = 0;
		// Clear disposes the registered subscriptions but keeps the composite usable for the next
		// entry.
		this.cancel.Clear();
		if ( command != null ) {
			// A system turn command ends the chain instead of chaining into another turn.
			if ( command.TurnId == TurnID.System ) {
				TurnManager.Instance.StopChain(command.TurnId, IsControllable);
				return;
			}
			TurnManager.Instance.ChainNextTurn(command, IsControllable);
		}
		else {
			TurnManager.Instance.StopChain(previousTurnId, IsControllable);
		}
	}

	public virtual void OnEnter(Turn turn) {
	}

	public virtual void OnChainEnter(TurnActionCommand previousCommand) {
	}
	
	public virtual void OnExit() {
	}

	public virtual bool IsValid {
		get { return true; }
	}
	
	public virtual bool IsControllable {
		get { return false; }
	}
}
