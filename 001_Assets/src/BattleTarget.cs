/*
 * Tracks which enemy actor each battle player has targeted, plus one lock flag. Targets live in a
 * map keyed by player index, built once from the battle's player list with every target empty and
 * unlocked. ChangeTarget and Refresh go through ChangeTargetCore, which emits on the per-player
 * change stream and clears the lock when the master client's target moves; LockTarget sets the
 * target directly and emits only on the state stream.
 */
using System;
using UnityEngine;
using System.Collections;
using UniRx;
using System.Collections.Generic;
using UniLinq;

public class BattleTarget {
	public BattleTarget(Battle battle) {
		isLock = false;
		targetMap = new Dictionary<int, PlayerTarget>(battle.PlayerList.Count);

		foreach (var player in battle.PlayerList) {
			targetMap.Add(player.playerIndex, new PlayerTarget(player));
		}
	}
	public class PlayerTarget {
		internal PlayerTarget(BattlePlayer player) {
			this.player = player;
			this.targetUnit = null;
		}
		private BattlePlayer player;
		public UnitActor targetUnit;
		public BattlePlayer Player {
			get {
				return player;
			}
		}
		public int PlayerIndex {
			get {
				return player.playerIndex;
			}
		}
	}

	private static System.Func<PlayerTarget, bool> isMasterPlayerTarget;

	private Subject<BattleTarget> onTargetStateChanged = new Subject<BattleTarget>();
	public IObservable<BattleTarget> OnTargetStateChangedAsObservable() {
		return this.onTargetStateChanged;
	}
	private Subject<PlayerTarget> onTargetChanged = new Subject<PlayerTarget>();
	public IObservable<PlayerTarget> OnTargetChangedAsObservable() {
		return this.onTargetChanged;
	}

	[SerializeField]
	private bool isLock;
	public bool IsLock {
		get {
			return isLock;
		}
	}
	private Dictionary<int, PlayerTarget> targetMap;
	public Dictionary<int, PlayerTarget> PlayerTargetMap {
		get {
			return targetMap;
		}
	}
	public IEnumerable<PlayerTarget> PlayerTargets {
		get {
			return targetMap.Values;
		}
	}
	/// <summary>
	/// First throws if no player is the master client.
	/// </summary>
	public PlayerTarget MasterPlayerTarget {
		get {
			return this.PlayerTargets.First((playerTarget) => {
				return playerTarget.Player.isMasterClient;
			});
		}
	}
	public UnitActor GetTargetUnit(int playerIndex) {
		if (targetMap.ContainsKey(playerIndex)) {
			return targetMap[playerIndex].targetUnit;
		} else {
			return null;
		}
	}
	/// <summary>
	/// Clears targets whose unit has died, emitting a change for each; empty targets are skipped.
	/// </summary>
	public void Refresh() {
		foreach (PlayerTarget playerTarget in this.PlayerTargets) {
			UnitActor target = playerTarget.targetUnit;
			if (target == null) {
				continue;
			}
			if (!target.Unit.IsDead) {
				continue;
			}

			ChangeTargetCore(playerTarget, null);
		}
	}

	/// <summary>
	/// Returns null for an unknown player or when the candidate is already that player's target,
	/// otherwise the candidate itself; nothing is changed.
	/// </summary>
	public UnitActor CheckNextTarget(int playerIndex, UnitActor targetUnit) {
		if (!targetMap.ContainsKey(playerIndex)) {
			return null;
		}
			
		PlayerTarget target = targetMap[playerIndex];
		if (target.targetUnit == targetUnit) {
			return null;
		}
		return targetUnit;
	}
	/// <summary>
	/// An unknown player index throws from the dictionary indexer; setting the same target again
	/// emits nothing.
	/// </summary>
	public void ChangeTarget(int playerIndex, UnitActor targetUnit) {
		PlayerTarget target = targetMap[playerIndex];

		if (target.targetUnit != targetUnit) {
			ChangeTargetCore(target, targetUnit);
		}
	}
	private void ChangeTargetCore(PlayerTarget target, UnitActor targetUnit) {
		target.targetUnit = targetUnit;
		if (target.Player.isMasterClient) {
			isLock = false;
		}
		this.onTargetChanged.OnNext(target);
	}
	/// <summary>
	/// The lock follows whether the new target is non-null for any player, and the state stream
	/// fires even when nothing changed.
	/// </summary>
	public void LockTarget(int playerId, UnitActor targetUnit) {
		PlayerTarget target = targetMap[playerId];
		target.targetUnit = targetUnit;

		if (targetUnit != null) {
			isLock = true;
		} else {
			isLock = false;
		}

		this.onTargetStateChanged.OnNext(this);
	}
}
