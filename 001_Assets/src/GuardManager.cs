/*
 * Keeps guard frames waiting for input in the order they were prepared, and records each player's
 * guard tap for a frame. A frame resolves once every valid player has tapped, or in Update once
 * the player count has changed. Resolution always starts at the front of the list, and the first
 * unresolved frame stops all frames after it. Each resolved frame is turned into a
 * GuardDamageCommand inside a server-side turn action: guard cost, damage, dying actions,
 * measurement, suicide death, ailments and turn recalculation. All commands from one pass share
 * one GuardDamageListCommand.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniLinq;

//ガード管理
public class GuardManager : BattleMonoBehaviour
{
	/// <summary>
	/// Only the four successful tap grades have an effect here. Miss, Untouched, Dodge and None are
	/// not keys.
	/// </summary>
	public static readonly Dictionary<GuardResult, EffectType> RESULT_ANIMATION_MAP = new Dictionary<GuardResult, EffectType> {
				{ GuardResult.Good,     EffectType.GuardGood     },
				{ GuardResult.Perfect,  EffectType.GuardPerfect  },
				{ GuardResult.Perfect2, EffectType.GuardPerfect2 },
				{ GuardResult.Perfect3, EffectType.GuardPerfect3 },
		};

	public static readonly float PERFECT_DAMAGE_CUT_RATE = 0.5f;
	public static readonly float GOOD_DAMAGE_CUT_RATE = 0.25f;

	public static GuardManager Instance {
		get {
			// The instance is taken from the BattleManager singleton and is not stored on this
			// class.
			return ( SingletonMonoBehaviour<BattleManager>.Instance.GuardManager );
		}
	}

	private List<GuardFrame> guardFrameList = new List<GuardFrame> ();

	/// <summary>
	/// One damage frame waiting for taps. It keeps the player count from when it was created, so
	/// IsPlayerDisconnected can detect a later change.
	/// </summary>
	public class GuardFrame
	{
		private GuardManager parent;

		public GuardFrame (GuardManager parent, Turn turn, int actionId, DamageFrame damageFrame)
		{
				this.parent = parent;
				SourceUnitId = turn.SourceUnitId;
				WaitTime = turn.WaitTime;
				ActionId = actionId;
				DamageFrame = damageFrame;
				PlayerCount = parent.Battle.ValidPlayerCount;
				PlayerTapMap = new Dictionary<int, PlayerTap> (PlayerCount);
				Result = GuardResult.None;
		}

		public static float GUARD_FRAME_TTL = 2.0f;

		public int SourceUnitId { get; private set; }

		public int WaitTime { get; private set; }

		public int ActionId { get; private set; }

		public DamageFrame DamageFrame { get; private set; }

		public int PlayerCount { get; set; }

		public Dictionary<int, PlayerTap> PlayerTapMap { get; private set; }

		public GuardResult Result { get; private set; }

		public int FrameId { get { return ( DamageFrame.Id ); } }

		private Battle Battle { get { return ( parent.Battle ); } }

		/// <summary>
		/// The first tap from each player is kept. A later tap from the same player index is
		/// ignored and the stored tap is returned.
		/// </summary>
		public PlayerTap AddPlayerResult (int playerIndex, GuardResult result)
		{
				if (!PlayerTapMap.ContainsKey (playerIndex)) {
						PlayerTapMap.Add (playerIndex, new PlayerTap (playerIndex, result));
				}
				return ( PlayerTapMap [playerIndex] );
		}

		/// <summary>
		/// Counts valid players who have a tap and stops at the first one missing. The frame is
		/// complete only when all of them have tapped, which is also true when there are no valid
		/// players.
		/// </summary>
		public bool CheckComplete ()
		{
				var playerList = Battle.ValidPlayerList;
				var playerCount = playerList.Count;

				int count = 0;
				for (int i = 0; i < playerCount; i++) {
						var player = playerList [i];
						if (!PlayerTapMap.ContainsKey (player.playerIndex)) {
								break;
						}
						count++;
				}
				return ( count == playerCount );
		}

		/// <summary>
		/// While input is incomplete, this returns the stored Result, which stays None until the
		/// frame resolves. Example: taps Perfect, Perfect, Good count 2 Perfects and give Perfect2.
		/// Good and Miss give Good. All Untouched gives Untouched.
		/// </summary>
		public GuardResult CheckResult ()
		{
				if (!CheckComplete ()) {
						return ( Result );
				}

				//Perfectのカウント
				int perfectCount = PlayerTapMap.Count (kvp => kvp.Value.Result == GuardResult.Perfect);

				if (perfectCount > 0) {

						if (perfectCount == 1) { Result = GuardResult.Perfect; }
						else if (perfectCount == 2) { Result = GuardResult.Perfect2; }
						else { Result = GuardResult.Perfect3; }

				} else if (IsGood) {

						Result = GuardResult.Good;

				} else if (IsUntouched) {

						Result = GuardResult.Untouched;

				} else {

						Result = GuardResult.Miss;

				}
				return ( Result );
		}

		/// <summary>
		/// True if the number of valid players has gone up or down since the frame was created.
		/// </summary>
		public bool IsPlayerDisconnected {
			get {
					return ( PlayerCount != Battle.ValidPlayerCount );
			}
		}

		public bool IsGood {
			get {
					return ( PlayerTapMap.Values.Any (x => x.Result == GuardResult.Good) );
			}
		}

		public bool IsUntouched {
			get {
					return ( PlayerTapMap.Values.All (x => x.Result == GuardResult.Untouched) );
			}
		}
	}

	public class PlayerTap
	{
		public PlayerTap (int playerIndex, GuardResult guardResult)
		{
				PlayerIndex = playerIndex;
				TapTime = Time.time;
				Result = guardResult;
		}

		public int PlayerIndex { get; private set; }

		public float TapTime { get; private set; }

		public GuardResult Result { get; private set; }
	}

	//ガードフレームのリスト
	public List<GuardFrame> GuardFrameList {
		get {
				return ( guardFrameList );
		}
	}

	//最新のガード判定
	public GuardResult LatestResult { get; private set; }

	//ガード情報リスト
	public List<GuardDamageCommand> CommandList { get; private set; }

	//バトルストア
	public Battle Battle {
		get {
				return ( global::Battle.Instance );
		}
	}

	/// <summary>
	/// A frame id that is already pending is ignored. New frames go to the end of the list, which
	/// keeps them in preparation order.
	/// </summary>
	public void PrepareGuardFrame (Turn turn, int actionId, DamageFrame damageFrame)
	{
		var guardFrame = FindGuardFrame (damageFrame.Id);
		if (guardFrame == null) {
			guardFrameList.Add (new GuardFrame (this, turn, actionId, damageFrame));
		}
	}

	public GuardFrame FindGuardFrame (int frameId)
	{
		return guardFrameList.Find (guardFrame => guardFrame.FrameId == frameId);
	}

	public int FindGuardFrameIndex (int frameId)
	{
		return guardFrameList.FindIndex (guardFrame => guardFrame.FrameId == frameId);
	}

	/// <summary>
	/// Returns null if no pending frame has this id, or if the tap resolved no frame.
	/// </summary>
	public GuardDamageListCommand AddGuardResult (GuardResultInfo info)
	{
		var frameId = info.FrameId;
		var index = FindGuardFrameIndex (frameId);
		if (index < 0) {
				return ( null );
		}
		guardFrameList [index].AddPlayerResult (info.PlayerIndex, info.Result);
		return ( ComputeGuardFrames (index) );
	}

	/// <summary>
	/// Resolves frames from index 0 up to the tapped frame. Example: with frames A, B and C
	/// pending, a tap that completes C while B is still waiting resolves A if A is complete, then
	/// stops at B, so C stays pending.
	/// </summary>
	private GuardDamageListCommand ComputeGuardFrames (int guardFrameIndex)
	{
		GuardDamageListCommand result = null;
		for (int i = 0; i <= guardFrameIndex; i++) {
			var guardFrame = guardFrameList [i];
			var checkResult = guardFrame.CheckResult ();
			if (checkResult == GuardResult.None)
				break;

			// The slot is set to null instead of being removed, so the indices used by the loop
			// stay valid. The nulls are removed afterwards.
			guardFrameList [i] = null;
			ComputeGuardFrame (guardFrame, ref result);
		}

		if (result != null) {
			//全員の入力が揃っている場合は、既存のフレームの削除
			guardFrameList.RemoveAll (guardFrame => guardFrame == null);
		}

		return ( result );
	}

	/// <summary>
	/// The list command is created on the first resolved frame and takes that frame's source unit
	/// id. Later frames in the same pass are added to it and share its snapshot.
	/// </summary>
	private GuardDamageCommand ComputeGuardFrame (GuardFrame guardFrame, ref GuardDamageListCommand guardDamageList)
	{
		if (guardDamageList == null) {
			guardDamageList = new GuardDamageListCommand (guardFrame.SourceUnitId);
		}

		var result = guardFrame.Result;
		// The command gets a new DamageFrame built from the stored one, and the damage is written
		// into that new frame. The loop below walks the stored frame's damageList.
		var command = new GuardDamageCommand (guardDamageList) { Result = result, ResultMap = guardFrame.PlayerTapMap.Values.ToDictionary (x => x.PlayerIndex, x => x.Result), DamageFrame = new DamageFrame (guardFrame.DamageFrame), };

		SphereManager.ComputeGuardCost (command.Snapshot, result);

		var unit = command.SourceUnit as BattleMonsterUnit;
		var unitAction = unit.ActionList.Find (_action => _action.Id == guardFrame.ActionId);
		// The action is found by ActionId, and FrameIndex picks its base parameters. The unit must
		// be a BattleMonsterUnit.
		var actionFrame = unitAction.BaseParamList [guardFrame.DamageFrame.FrameIndex];

		// The damage, dying, suicide and ailment steps run between BeginTurnActionInServer and
		// EndTurnActionInServer.
		Battle.UnitStore.BeginTurnActionInServer (unit);
		foreach (var damage in guardFrame.DamageFrame.damageList) {
				var damageFrame = command.DamageFrame;
				var target = damage.TargetUnit.Unit;
				BattleUtil.ComputeGuardFrameDamage (command.Snapshot, damageFrame, unit, target, actionFrame, command.Result);
		}

		DyingStatusEffect.ComputeDyingActions (command.Snapshot, command.DamageFrame, unit);

		// A guardable frame that ended with no damage is reported as Dodge, which counts as a
		// success.
		if (command.DamageFrame.CanGuard && !command.DamageFrame.HasDamage) {
				command.Result = GuardResult.Dodge;
		}

		// Per-player guard measurement is updated only when damage was dealt.
		if (command.DamageFrame.HasDamage) {
				foreach (var each in guardFrame.PlayerTapMap.Values) {
						Battle.MeasurementStore.UpdateGuard (each.PlayerIndex, each.Result);
				}
				if (!IsGuardResultSuccess (command.Result)) {
						//コンボのリセット実行
						Battle.MeasurementStore.ResetCombo ();
				}
		}
		//即死の場合は死亡処理を行う
		if (actionFrame.IsSuicide) {
				unit.RegisterSnapshot (command.Snapshot);
				unit.InstantDeathInServer ();
		}

		//バフ減少処理
		Battle.UnitStore.ApplyComputedAilments (command.Snapshot, guardFrame.WaitTime);

		Battle.UnitStore.EndTurnActionInServer ();
		//ターン数の再計算
		if (Battle.TurnStore.RecalculateWaitTime (false)) {
				command.Snapshot.SetTurnList (Battle.TurnStore.TurnList);
		}

		guardDamageList.GuardDamages.Add (command);

		return ( command );
	}

	public void ReceiveResult (GuardDamageCommand command)
	{
		LatestResult = command.Result;
	}

	/// <summary>
	/// Dodge counts as a success. None is neither a success nor a fail.
	/// </summary>
	public static bool IsGuardResultSuccess (GuardResult result)
	{
		switch (result) {
		default:
				return ( false );

		case GuardResult.Good:
		case GuardResult.Perfect:
		case GuardResult.Perfect2:
		case GuardResult.Perfect3:
		case GuardResult.Dodge:
			return ( true );
		}
	}

	public static bool IsGuardResultFail (GuardResult result)
	{
		switch (result) {
		default:
				return ( false );

		case GuardResult.Miss:
		case GuardResult.Untouched:
			return ( true );
		}
	}

	/// <summary>
	/// Handles frames after a disconnect. A frame is resolved only while its player count differs
	/// from the current one and CheckComplete, which uses the current player list, passes. The
	/// first frame that fails either check stops the loop. Any resolved batch is sent to
	/// HeadQuarter.DamageTimeOut.
	/// </summary>
	void Update ()
	{
		if (null == guardFrameList || guardFrameList.Count == 0) {
			return;
		}

		GuardDamageListCommand guardDamageList = null;
		for (int i = 0; i < guardFrameList.Count; i++) {
			var guardFrame = guardFrameList [i];
			if (!guardFrame.IsPlayerDisconnected) {
				break;
			}

			var result = guardFrame.CheckResult ();
			if (result == GuardResult.None) {
				break;
			}

			guardFrameList [i] = null;
			ComputeGuardFrame (guardFrame, ref guardDamageList);
		}

		if (guardDamageList != null) {
			guardFrameList.RemoveAll (guardFrame => guardFrame == null);
			this.HeadQuarter.DamageTimeOut (guardDamageList);
		}
	}
}
