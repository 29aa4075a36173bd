/*
 * Defines the base of a battle turn command: serialized turn state plus units resolved lazily from
 * the running Battle. Serialize and Deserialize move that state through a CustomTypeBuffer in one
 * fixed order. UnitTurnActionCommand adds unit-driven execution: Execute hands the command to the
 * source actor, and Exit marks it completed, raises unit events and notifies the actor.
 * PlayerTurnActionCommand marks turns as active, so they can chain, and appends a motion type to
 * the stream.
 */
using Photon;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクションコマンド
/// </summary>
public abstract class TurnActionCommand : IDamageStore, ICustomType
{
	/// <summary>
	/// Filled on first access from the unit store; a null lookup is retried on the next access, but
	/// later changes to the id fields do not refresh a unit already cached.
	/// </summary>
	private BattleUnit cachedSourceUnit;
	private BattleUnit cachedTargetUnit;

	#region シリアライズ対象
	public int TurnId
	{
		get;
		set;
	}

	/// <summary>次のターンID</summary>
	public int NextTurnId
	{
		get;
		set;
	}

	/// <summary>行動実行者</summary>
	public int SourceUnitId
	{
		get;
		set;
	}

	/// <summary>ターゲットユニット</summary>
	public int TargetUnitId
	{
		get;
		set;
	}

	/// <summary>現在時間（経過時間）</summary>
	public int CurrentTime
	{
		get;
		set;
	}

	/// <summary>チェイン中か</summary>
	public bool IsChain
	{
		get;
		set;
	}

	/// <summary>アクション対象（ダメージリストを持つ）</summary>
	public List<DamageAction> ActionList
	{
		get;
		set;
	}

	/// <summary> ダメージ" 後"に遷移するダメージ" 前"リスト </summary>
	public List<Damage> PostDamageList
	{
		get;
		private set;
	}

	/// <summary>Battle内状態変化</summary>
	public BattleSnapshot Snapshot
	{
		get;
		private set;
	}
	#endregion

	#region プロパティ

	/// <summary>ダメージフレームリスト</summary>
	public List<DamageFrame> DamageFrameList
	{
		get
		{
			// Relies on ActionList holding at least one action, which the constructor guarantees.
			return ActionList[0].DamageFrameList;
		}
	}

	/// <summary>現在のダメージフレーム</summary>
	public DamageFrame CurrentFrame
	{
		get
		{
			if (
				DamageFrameList != null &&
				DamageFrameList.Count > 0
			)
			{
				// AddDamageFrame appends, so the last entry is the newest frame.
				int endIndex = DamageFrameList.Count - 1;

				return DamageFrameList[endIndex];
			}

			return null;
		}
	}

	/// <summary>Battle</summary>
	public Battle Battle
	{
		get
		{
			return global::Battle.Instance;
		}
	}

	/// <summary>実行者</summary>
	public BattleUnit SourceUnit
	{
		get
		{
			if (cachedSourceUnit == null)
			{
				cachedSourceUnit = Battle.UnitStore.FindUnit(SourceUnitId);
			}

			return cachedSourceUnit;
		}
	}

	/// <summary>ターゲット</summary>
	public BattleUnit TargetUnit
	{
		get
		{
			if (cachedTargetUnit == null)
			{
				cachedTargetUnit = Battle.UnitStore.FindUnit(TargetUnitId);
			}

			return cachedTargetUnit;
		}
	}

	/// <summary>実行者Actor</summary>
	public UnitActor SourceActor
	{
		get
		{
			if (SourceUnit == null)
			{
				return null;
			}

			return SourceUnit.Actor;
		}
	}

	/// <summary>ターゲットActor</summary>
	public UnitActor TargetActor
	{
		get
		{
			if (TargetUnit == null)
			{
				return null;
			}

			return TargetUnit.Actor;
		}
	}

	/// <summary>チェイン可能ターンか</summary>
	public bool IsChainable
	{
		get
		{
			// Only active turns with a following turn chain; with NextTurnId 0 this is false even
			// for a player turn.
			return IsActiveTurn && NextTurnId > 0;
		}
	}

	/// <summary>移動時間算出</summary>
	public virtual float ComputeMoveDuration()
	{
		return 0;
	}

	/// <summary>ユニット以外から実行されたターンか</summary>
	public virtual bool IsActiveTurn
	{
		get
		{
			return false;
		}
	}

	#endregion

	/// <summary>コンストラクタ</summary>
	public TurnActionCommand()
	{
		TurnId = 0;
		NextTurnId = 0;
		SourceUnitId = BattleUnit.NULL_UNIT_ID;
		TargetUnitId = BattleUnit.NULL_UNIT_ID;
		CurrentTime = 0;
		IsChain = false;

		// Seeded with one action bound to this command so that index 0 lookups elsewhere always
		// have an element.
		ActionList = new List<DamageAction>()
		{
			new DamageAction(this),
		};

		PostDamageList = new List<Damage>();

		Snapshot = new BattleSnapshot();
	}

	/// <summary>ターゲットユニットリスト取得</summary>
	public List<UnitActor> GetTargetUnits()
	{
		return ActionList[0].GetTargetUnits();
	}

	public IEnumerable<UnitActor> GetEnemyTargetUnits()
	{
		return ActionList[0].GetEnemyTargetUnits();
	}

	public DamageFrame AddDamageFrame()
	{
		var newFrame = new DamageFrame();
		DamageFrameList.Add(newFrame);

		return newFrame;
	}

	/// <summary>初期化</summary>
	public void Initialize(Turn turn)
	{
		// TargetUnitId and NextTurnId are left as they were.
		TurnId = turn.Id;
		CurrentTime = turn.WaitTime;
		SourceUnitId = turn.SourceUnitId;
	}

	/// <summary>終了しているか</summary>
	public bool IsCompleted { get; protected set; }

	/// <summary>実行</summary>
	public void ExecutePostDamages()
	{
		// Runs the queued damages in list order, then refreshes the source unit's client HP; the
		// source unit must be resolvable here.
		for (int i = 0; i < PostDamageList.Count; i++)
		{
			PostDamageList[i].Execute();
		}

		SourceUnit.RefreshClientHp();
	}

	#region ICustomType
	public virtual void Serialize(CustomTypeBuffer buffer)
	{
		// Write order must match Deserialize exactly; CurrentTime and IsCompleted are not sent, so
		// a receiver keeps its own values.
		buffer.WriteInt(TurnId);
		buffer.WriteInt(NextTurnId);
		buffer.WriteInt(SourceUnitId);
		buffer.WriteInt(TargetUnitId);
		buffer.WriteBoolean(IsChain);

		buffer.WriteCustomTypeList<DamageAction>(ActionList);
		buffer.WriteCustomTypeList<Damage>(PostDamageList);
		buffer.WriteCustomType<BattleSnapshot>(Snapshot);
	}

	public virtual void Deserialize(CustomTypeBuffer buffer)
	{
		TurnId = buffer.ReadInt();
		NextTurnId = buffer.ReadInt();
		SourceUnitId = buffer.ReadInt();
		TargetUnitId = buffer.ReadInt();
		IsChain = buffer.ReadBoolean();
		// The factory builds new actions bound to this command, as the constructor does.
		ActionList = buffer.ReadCustomTypeList<DamageAction>(
			ActionList,
			() => new DamageAction(this)
		);
		PostDamageList = buffer.ReadCustomTypeList<Damage>(PostDamageList);
		Snapshot = buffer.ReadCustomType<BattleSnapshot>();
	}
	#endregion
}


/// <summary>ユニットの各ターンアクションコマンド</summary>
public abstract class UnitTurnActionCommand : TurnActionCommand
{
	#region プロパティ

	/// <summary>射程</summary>
	public virtual UnitRange ActionRange
	{
		get
		{
			return UnitRange.Far;
		}
	}

	/// <summary>間合い</summary>
	public virtual int ActionReach
	{
		get
		{
			return 0;
		}
	}

	#endregion

	#region コンストラクタ
	public UnitTurnActionCommand() { }
	#endregion

	#region 実行

	/// <summary>アクション実行時の処理</summary>
	public virtual void OnExecute() { }

	public virtual void OnEnterAction()
	{
	}

	public virtual void OnExitAction()
	{
	}

	/// <summary>実行</summary>
	public void Execute()
	{
		// The actor drives the action and is expected to end it through Exit.
		SourceActor.ExecuteCommand(this);
	}

	public void Exit()
	{
		// Order: mark completed, push SP and ailment updates for every unit in the snapshot,
		// notify the actor, then run the subclass hook.
		IsCompleted = true;

		//エフェクトが終わる前にステータスを反映（即死系用）
		if (Snapshot.UnitSnapshotMap != null)
		{
			foreach (BattleUnit.SyncParameter snap in Snapshot.UnitSnapshotMap.Values)
			{
				BattleUnit unit = snap.Unit;
				unit.RaiseSpEvent();
				unit.RaiseUpdateAilmentsEvent();
			}
		}

		SourceActor.OnExitCommand();
		OnExitAction();
	}

	/// <summary>移動時間算出</summary>
	public override float ComputeMoveDuration()
	{
		// A far-range action never moves; a near one moves only when a target id is set and
		// resolves. For example, a near attack with target 5 found in the store returns
		// MOVE_DURATION.
		if (ActionRange == UnitRange.Far)
		{
			return 0;
		}

		if (TargetUnitId == BattleUnit.NULL_UNIT_ID)
		{
			return 0;
		}

		if (TargetUnit == null)
		{
			return 0;
		}

		return CharacterAnimation.MOVE_DURATION;
	}
	#endregion
}

/// <summary>ナイツターンから</summary>
public abstract class PlayerTurnActionCommand : UnitTurnActionCommand
{
	#region プロパティ
	/// <summary>AUTO/Quest/Normal</summary>
	public UnitMotionType MotionType
	{
		get;
		set;
	}
	#endregion

	#region コンストラクタ
	public PlayerTurnActionCommand()
	{
		MotionType = UnitMotionType.Normal;
	}
	#endregion

	public override void Serialize(CustomTypeBuffer buffer)
	{
		base.Serialize(buffer);
		// Appended after the base fields, so Deserialize reads it last as a short.
		buffer.WriteShort((short)MotionType);
	}

	public override void Deserialize(CustomTypeBuffer buffer)
	{
		base.Deserialize(buffer);
		MotionType = (UnitMotionType)buffer.ReadShort();
	}

	/// <summary>ユニット以外から実行されたターンか</summary>
	public override bool IsActiveTurn
	{
		get
		{
			// Makes player turns chainable whenever NextTurnId is above zero.
			return true;
		}
	}

	public override void OnEnterAction() { }
	public override void OnExitAction() { }
}
