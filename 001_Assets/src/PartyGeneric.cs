/*
 * Battle-time party for any BattleUnit type. It holds the grid units, a list of leaders with their
 * leader skills, an optional companion, a field status effect and a guard gauge. SetLeader,
 * SetOtherLeader and SetCompanion record a unit and add its leader skill to LeaderSkillList,
 * ignoring null and dummies. The liveness queries filter AssignedUnits, which is built on first
 * read and then kept. The guard gauge setter clamps the value to 0..300 and reports the change to
 * guardChargeDelegate subscribers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Party generic類
/// </summary>
public abstract class PartyGeneric<TUnit> where TUnit : BattleUnit
{
	// プロパティ.

	public static readonly int MEMBERS_MAX = 6;
	/// <summary>
	/// Filled on the first AssignedUnits read and not rebuilt in this class, so later Add or Swap
	/// calls do not change it.
	/// </summary>
	private List<TUnit> assignedUnits;
	private int guardCharge;
	/// <summary>
	/// Receives the actual change in the gauge after clamping, not the requested value.
	/// </summary>
	public event Action<int> guardChargeDelegate;

	public PartyGeneric()
	{
		// Sets capacity only; the list starts empty and Add fills it.
		this.Units = new List<TUnit>(MEMBERS_MAX);
		this.LeaderUnits = new List<TUnit>();
		this.LeaderSkillList = new List<UnitLeaderSkill>();
		this.FieldStatusEffect = new FieldStatusEffect();
	}

	// グリッドにアサインされたユニット
	public List<TUnit> Units { get; private set; }

	// リーダーユニット
	public List<TUnit> LeaderUnits { get; private set; }
	public TUnit Leader
	{
		get
		{
			// First unit given to SetLeader or SetOtherLeader; reading it before any leader is set
			// throws.
			return this.LeaderUnits[0];
		}
	}

	// コンパニオン
	public TUnit Companion { get; private set; }

	// リーダースキルの参照リスト
	public List<UnitLeaderSkill> LeaderSkillList { get; private set; }

	// フィールド属性
	public FieldStatusEffect FieldStatusEffect { get; private set; }

	// 生存ユニットのみ
	public List<TUnit> LiveUnits
	{
		get
		{
			return this.AssignedUnits.FindAll(unit => unit.IsLive);
		}
	}

	// 生存予定ユニット（死んでようがまだ生きている（死んだ）状態)のみ
	public List<TUnit> WillLiveUnits
	{
		get
		{
			// Counts units flagged IsDying along with live ones.
			return this.AssignedUnits.FindAll(unit => (unit.IsLive || unit.IsDying));
		}
	}

	// 配置されたユニットのみ
	public List<TUnit> AssignedUnits
	{
		get
		{
			if (this.assignedUnits == null)
			{
				this.assignedUnits = this.Units.FindAll(unit => unit.IsDummy == false);
			}
			return this.assignedUnits;
		}
	}

	// 最大数
	public int Count { get { return this.Units.Count; } }

	// 配置されたユニットの最大数
	public int AssignedCount { get { return this.AssignedUnits.Count; } }

	// 生存可能ユニットの最大数
	public int LiveCount { get { return this.LiveUnits.Count; } }

	// 生存予定ユニットの最大数
	public int WillLiveCount { get { return this.WillLiveUnits.Count; } }

	// リーダー以外
	public List<TUnit> UnitsWithoutLeader
	{
		get
		{
			// Compares by Id, so every unit sharing the leader's Id is excluded.
			return this.Units.FindAll(unit => unit.Id != this.Leader.Id);
		}
	}

	// 配置されたユニットの種類
	public UnitType Type
	{
		get
		{
			return this.Units[0].Type;
		}
	}

	// 配置されたユニットはヒーロー?
	public bool IsHero
	{
		get
		{
			return this.Type == UnitType.Hero;
		}
	}

	// 配置されたユニットはモンスター？
	public bool IsMonster
	{
		get
		{
			return this.Type == UnitType.Monster;
		}
	}

	// 配置されたユニットは全滅したか?
	public bool IsAllDead
	{
		get
		{
			return this.LiveCount <= 0;
		}
	}

	// 配置されたユニットは全滅した予定か?
	public bool WillAllDead
	{
		get
		{
			return this.WillLiveCount <= 0;
		}
	}

	//全滅した予定か？
	public bool IsLosed
	{
		get
		{
			// Checks HP directly rather than IsLive; with no assigned units All returns true.
			return this.AssignedUnits.All(unit => unit.CurrentHp <= 0);
		}
	}

	//全滅した予定か？
	public bool WillLosed
	{
		get
		{
			// Same test as WillAllDead.
			return this.WillLiveCount <= 0;
		}
	}

	// ガードゲージの回復割合
	public float GuardChargeRate
	{
		get
		{
			return 0.5f;
		}
	}

	// ガードゲージ最大チャージ(ゲーム定数)
	public int MaxGuardCharge
	{
		get
		{
			return 300;
		}
	}

	// ガードゲージチャージ
	public int GuardCharge
	{
		get
		{
			return this.guardCharge;
		}
		set
		{
			int prev = this.guardCharge;
			// Charge 280 set to 350 is clamped to 300, and subscribers receive +20; setting -10
			// from 50 gives 0, and they receive -50.
			this.guardCharge = Mathf.Clamp(value, 0, this.MaxGuardCharge);
			if (this.guardChargeDelegate != null)
			{
				this.guardChargeDelegate(this.guardCharge - prev);
			}
		}
	}

	// 誰か動作中か
	public bool IsDoing
	{
		get
		{
			// True when at least one live unit reports IsDoing.
			return !(this.LiveUnits.FindAll(unit => unit.IsDoing).Count == 0);
		}
	}

	//--------------------------------------------------------------------------------------

	// 平均レベル(パーティの平均レベル。フレンド交友表示用)
	public int AverageLevel
	{
		get
		{
			int ret = 0;
			foreach (TUnit unit in this.AssignedUnits)
			{
				ret += unit.Level;
			}

			// Average of non-dummy unit levels, rounded up.
			return (int)Mathf.Ceil((float)ret / this.AssignedUnits.Count);
		}
	}

	// パーティの先頭を設定
	public void SetLeader(TUnit unit)
	{
		if (unit == null || unit.IsDummy)
		{
			return;
		}
		// Appends, so repeated calls build up several leaders, and Leader keeps returning the
		// first.
		this.LeaderUnits.Add(unit);

		// ユニットが持っているリーダースキルを
		AddLeaderSkill(unit.Master.LeaderSkillResponse);
	}

	// パーティの先頭を追加で設定(block限定)
	public void SetOtherLeader(TUnit unit)
	{
		if (unit == null || unit.IsDummy)
		{
			return;
		}
		// Behaves exactly like SetLeader: adds to LeaderUnits and collects the unit's leader
		// skill.
		this.LeaderUnits.Add(unit);

		// ユニットが持っているリーダースキルを
		AddLeaderSkill(unit.Master.LeaderSkillResponse);
	}

	// コンパニオンを設定(block限定)
	public void SetCompanion(TUnit unit)
	{
		if (unit == null || unit.IsDummy)
		{
			return;
		}
		// Replaces any earlier companion; leader skills added for earlier calls stay in
		// LeaderSkillList.
		this.Companion = unit;

		// ユニットが持っているリーダースキルを
		AddLeaderSkill(unit.Master.LeaderSkillResponse);
	}

	private void AddLeaderSkill(API.LeaderSkillResponse response)
	{
		// A null response or Id 0 counts as having no leader skill, so nothing is added.
		if (response == null || response.Id == 0)
		{
			return;
		}
		LeaderSkillList.Add(new UnitLeaderSkill(response));
	}

	// パーティに入れる
	public void Add(TUnit unit)
	{
		this.Units.Add(unit);
	}

	// 入れ替え
	public void Swap(int index, TUnit unit)
	{
		// リーダーは別枠で持つので
		if (index == 0)
		{
			// Index 0 also appends the unit to LeaderUnits; earlier leaders stay, so Leader still
			// returns the first one set.
			this.SetLeader(unit);
		}

		// 差し替え
		this.Units[index] = unit;
	}

	// 指定場所のunitを取得、なければDummy
	public Unit GetUnitOrDummy(int index)
	{
		// An index past the end gives the shared BattleUnit.Dummy; a negative index still throws
		// from the list.
		if (index < this.Units.Count)
		{
			return (Unit)this.Units[index];
		}

		return BattleUnit.Dummy;
	}

	// 1人サンプル（生存優先、生存なければ死んでいるの先頭から）
	public TUnit SampleFirst()
	{
		// 最優先　生存者
		if (this.LiveCount > 0)
		{
			// The first live unit in grid order.
			return this.LiveUnits.First();
		}

		// とりあえず死者
		if (this.WillLiveCount > 0)
		{
			// No unit is live at this point, so this returns the last unit that is dying.
			return this.WillLiveUnits.Last();
		}

		// なければ適当
		return this.Units.Last();
	}

	// 1人サンプル（使用不可死亡）
	public TUnit Sample()
	{
		if (this.WillLiveCount > 0)
		{
			// Integer Random.Range excludes its upper bound, so indices 0..WillLiveCount-1 are
			// picked uniformly.
			return this.WillLiveUnits[UnityEngine.Random.Range(0, this.WillLiveCount)];
		}

		// なければ適当
		return this.Units.Last();
	}

	// 属性が一致する生存ユニット
	public List<TUnit> FilterUnitsByAttribute(Unit.Attribute attribute)
	{
		// Only live units whose Attr equals the given attribute.
		return this.LiveUnits.FindAll(unit => unit.Attr.Equals(attribute));
	}

	// intで指定して見つかるか
	public TUnit Find(int uniqueId)
	{
		// Returns null when no grid unit has that UniqueId.
		return this.Units.Find(unit => unit.UniqueId == uniqueId);
	}

	/// <summary>
	/// 誰か 1 体がやられていて、全滅している
	/// </summary>
	public bool IsJustLosed
	{
		get
		{
			// True only when at least one assigned unit is flagged dead in computeData and every
			// assigned unit has HP at 0 or below.
			return
				this.AssignedUnits.Any(x => x.computeData.isDead) &&
				this.IsLosed;
		}
	}
}
