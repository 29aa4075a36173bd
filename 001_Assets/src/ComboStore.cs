/*
 * Keeps the battle's combo and chain counters in a Snapshot object that can be serialized, stored
 * into a BattleSnapshot and restored from it. Combo increments report the running total to the
 * battle's MeasurementStore. IncrementChain counts every turn and every chaining turn, and
 * UpdateChain counts overkills and reports the chain once more than one turn is counted.
 * IsChainable compares these counts until ClearChain resets them.
 */
using Photon;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Assertions;

public class ComboStore : BattleStoreBase {
	/// <summary>
	/// Every count is written and read as a 16-bit short in a fixed order, so Serialize and
	/// Deserialize must keep the same field order. Values above short.MaxValue do not survive the
	/// cast on write.
	/// </summary>
	public class Snapshot : ICustomType {
		public ObscuredInt comboCount;

		public ObscuredInt chainCount;
		public int chainTurnCount;
		public int overKillCount;

		public Snapshot() {
			comboCount = 0;
			chainCount = 0;
			chainTurnCount = 0;
			overKillCount = 0;
		}

		public void Serialize(CustomTypeBuffer buffer) {
			buffer.WriteShort((short)comboCount);

			buffer.WriteShort((short)chainCount);
			buffer.WriteShort((short)chainTurnCount);
			buffer.WriteShort((short)overKillCount);
		}

		public void Deserialize(CustomTypeBuffer buffer) {
			comboCount = buffer.ReadShort();

			chainCount = buffer.ReadShort();
			chainTurnCount = buffer.ReadShort();
			overKillCount = buffer.ReadShort();
		}
	}

	private Snapshot snapshot;

	public ComboStore(Battle battle) : base(battle) {
		snapshot = new Snapshot();
	}

	/// <summary>
	/// コンボ数
	/// </summary>
	public int ComboCount {
		get { return snapshot.comboCount; }
		set { snapshot.comboCount = value; }
	}

	/// <summary>
	/// チェイン数
	/// </summary>
	public int ChainCount {
		// The stored count is offset by one: a stored 3 reads as 2, and a stored 0 or 1 reads as
		// 0.
		get { return UnityEngine.Mathf.Max(snapshot.chainCount - 1, 0); }
		protected set { snapshot.chainCount = value; }
	}

	/// <summary>
	/// コンボを1増やす
	/// </summary>
	public void IncrementCombo() {
		IncrementCombo(1);
	}

	/// <summary>
	/// コンボを指定数増やす
	/// </summary>
	public void IncrementCombo(int comboCount) {
		ComboCount += comboCount;
		// The running total is reported, not the increment.
		Battle.MeasurementStore.UpdateCombo(ComboCount);
	}

	/// <summary>
	/// コンボをクリアする
	/// </summary>
	public void ClearCombo() {
		ComboCount = 0;
	}

	/// <summary>
	/// チェインを増やす
	/// </summary>
	/// <param name="sourceUnit"></param>
	/// <param name="isChain"></param>
	public void IncrementChain(BattleUnit sourceUnit, bool isChain) {
		// カウントの更新
		snapshot.chainTurnCount++;
		if (isChain) {
			snapshot.chainCount++;
		}
	}
	
	/// <summary>
	/// チェイン数更新
	/// </summary>
	public void UpdateChain(BattleUnit sourceUnit, bool isChain, bool isOverKill) {
		if (isOverKill) {
			snapshot.overKillCount++;
		}
		// 最大チェイン数の更新判定
		if (snapshot.chainTurnCount > 1) {
			// Reporting begins only from the second counted turn. For example, turn count 2 with
			// stored chain count 2 reports ChainCount 1.
			Battle.MeasurementStore.UpdateChain(sourceUnit, ChainCount, isChain, isOverKill);	// 計測情報に記録
		}
	}
	
	/// <summary>
	/// チェインをクリアする
	/// </summary>
	public void ClearChain() {
		// カウントをクリア
		snapshot.chainCount = 0;
		snapshot.chainTurnCount = 0;
		snapshot.overKillCount = 0;
	}

	/// <summary>
	/// チェインできる場合
	/// </summary>
	public bool IsChainable {
		get {
			// チェイン行動がまだ無い場合は不可
			if (snapshot.chainTurnCount == 0) {
				return false;
			}

			// 自分が行った行動の全てがチェイン条件を満たした場合連撃可能となる
			if (snapshot.chainTurnCount != snapshot.chainCount) {
				// One non-chaining turn makes the counts differ and blocks chaining until
				// ClearChain.
				return false;
			}

			// オーバーキル数が設定上限値以内かをチェック
			var overKillCount = snapshot.overKillCount;
			// With no overkill the check passes. Otherwise the regulation is asked with the count
			// minus one, so the first overkill checks 0.
			return overKillCount <= 0 || Battle.Regulation.CanOverKill(overKillCount - 1);
		}
	}

	public void RegisterSnapshot(BattleSnapshot snapshot) {
		snapshot.SetComboStoreSnapshot(this.snapshot);
	}

	public void ApplySnapshot(BattleSnapshot snapshot) {
		if (snapshot.ComboStore == null) {
			return;
		}

		// Adopts the object held by the BattleSnapshot. A snapshot without combo data leaves the
		// current counts as they are.
		this.snapshot = snapshot.ComboStore;
	}

	public void SerializePrefs(CustomTypeBuffer buffer) {
		// Prefs carry only the combo count, not the chain counters.
		buffer.WriteShort((short)ComboCount);
	}

	public void DeserializePrefs(CustomTypeBuffer buffer) {
		ComboCount = buffer.ReadShort();
	}
}
