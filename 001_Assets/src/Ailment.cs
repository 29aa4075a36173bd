using Photon;

/// <summary>
/// ユニットにかかっている状態異常・バフ・デバフ1つ分.
/// </summary>
public class Ailment : ICustomType
{
	/// <summary>同じ系統を重ねられる数.</summary>
	public static readonly int OVERLAP_LIMIT_COUNT = 3;

	/// <summary>持続ターン数の指定がない時の値.</summary>
	public static readonly int DEFAULT_TURN = 3;

	public Ailment()
	{
		ParamMap = new BattleParamKeyMap();
	}

	Ailment(AilmentMaster master, BattleParamKeyMap param)
	{
		Master = master;
		Id = master.Id;
		ParamMap = new BattleParamKeyMap();
		ParamMap.CopyFrom(master.ParamMap);
		if (param != null) {
			ParamMap.CopyFrom(param);
		}
		ResetCounts();
	}

	public static Ailment Create(BattleParamKeyMap param)
	{
		return Create(param.AilmentId, param);
	}

	public static Ailment Create(int ailmentId, BattleParamKeyMap param)
	{
		var master = FindMaster(ailmentId);
		if (master == null) {
			return null;
		}
		return new Ailment(master, param);
	}

	static AilmentMaster FindMaster(int ailmentId)
	{
		AilmentMaster master;
		var masterMap = SingletonMonoBehaviour<UserService>.Instance.AilmentMasterMap;
		return masterMap.TryGetValue(ailmentId, out master) ? master : null;
	}

	public int Id { get; private set; }
	public AilmentMaster Master { get; private set; }
	public BattleParamKeyMap ParamMap { get; private set; }

	/// <summary>残りターン数.</summary>
	public int Turn { get; private set; }

	/// <summary>残り回数(防御・攻撃バフの回数指定がある時).</summary>
	public int Count { get; private set; }

	public AilmentSeries Series { get { return Master != null ? Master.Series : AilmentSeries.None; } }

	public AilmentType Type { get { return Master != null ? Master.Type : AilmentType.None; } }

	public bool IsAilmentEffect { get { return Type == AilmentType.Ailment; } }

	/// <summary>
	/// 効果が逆の系統(バフとデバフ). ない時は None.
	/// </summary>
	public AilmentSeries InverseSeries
	{
		get
		{
			switch (Series) {
			case AilmentSeries.BuffHp:			return AilmentSeries.DebuffHp;
			case AilmentSeries.BuffAttack:		return AilmentSeries.DebuffAttack;
			case AilmentSeries.BuffSpeed:		return AilmentSeries.DebuffSpeed;
			case AilmentSeries.BuffDefense:		return AilmentSeries.DebuffDefense;
			case AilmentSeries.BuffSp:			return AilmentSeries.DebuffSp;
			case AilmentSeries.BuffCritical:	return AilmentSeries.DebuffCritical;
			case AilmentSeries.DebuffHp:		return AilmentSeries.BuffHp;
			case AilmentSeries.DebuffAttack:	return AilmentSeries.BuffAttack;
			case AilmentSeries.DebuffSpeed:		return AilmentSeries.BuffSpeed;
			case AilmentSeries.DebuffDefense:	return AilmentSeries.BuffDefense;
			case AilmentSeries.DebuffSp:		return AilmentSeries.BuffSp;
			case AilmentSeries.DebuffCritical:	return AilmentSeries.BuffCritical;
			}
			return AilmentSeries.None;
		}
	}

	/// <summary>
	/// 同じ系統を上限まで重ねられる(バフ・デバフ).
	/// </summary>
	public bool IsOverlap
	{
		get { return (Type == AilmentType.Buff || Type == AilmentType.Debuff) && !IsOverlapInfinite; }
	}

	/// <summary>
	/// 同じ系統は1つにまとめて効果を足していく(超スキルゲージ・超ガードBP).
	/// </summary>
	public bool IsOverlapInfinite
	{
		get { return Series == AilmentSeries.PowerSphere || Series == AilmentSeries.GuardSphere; }
	}

	public bool IsOver
	{
		get
		{
			if (Turn <= 0) {
				return true;
			}
			return HasCount && Count <= 0;
		}
	}

	bool HasCount
	{
		get { return ParamMap.ContainsKey(BattleParamKey.BuffDefenseCount) || ParamMap.ContainsKey(BattleParamKey.BuffAttackCount); }
	}

	void ResetCounts()
	{
		Turn = ParamMap.GetInt(BattleParamKey.Turn, DEFAULT_TURN);
		if (ParamMap.ContainsKey(BattleParamKey.BuffDefenseCount)) {
			Count = ParamMap.GetInt(BattleParamKey.BuffDefenseCount);
		} else {
			Count = ParamMap.GetInt(BattleParamKey.BuffAttackCount);
		}
	}

	public void ProgressTurn()
	{
		if (Turn > 0) {
			Turn--;
		}
	}

	public void DecrementCount()
	{
		if (Count > 0) {
			Count--;
		}
	}

	/// <summary>
	/// 同じ系統に重ねる: 効果量を足して持続を新しい方に合わせる.
	/// </summary>
	public void MergeOverlapAdditive(Ailment other)
	{
		ParamMap.Add(other.ParamMap);
		Turn = UnityEngine.Mathf.Max(Turn, other.Turn);
		Count = UnityEngine.Mathf.Max(Count, other.Count);
	}

	/// <summary>
	/// 同じ系統を上書きする.
	/// </summary>
	public void MergeOverride(Ailment other)
	{
		Id = other.Id;
		Master = other.Master;
		ParamMap = new BattleParamKeyMap();
		ParamMap.CopyFrom(other.ParamMap);
		Turn = other.Turn;
		Count = other.Count;
	}

	public Ailment Clone()
	{
		var ailment = new Ailment();
		ailment.MergeOverride(this);
		return ailment;
	}

	public void Serialize(CustomTypeBuffer buffer)
	{
		buffer.WriteInt(Id);
		buffer.WriteShort((short)Turn);
		buffer.WriteShort((short)Count);
		ParamMap.Serialize(buffer);
	}

	public void Deserialize(CustomTypeBuffer buffer)
	{
		Id = buffer.ReadInt();
		Turn = buffer.ReadShort();
		Count = buffer.ReadShort();
		ParamMap = new BattleParamKeyMap();
		ParamMap.Deserialize(buffer);
		Master = FindMaster(Id);
	}
}
