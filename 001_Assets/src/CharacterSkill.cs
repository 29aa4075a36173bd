/*
 * Holds a battle unit's skill data, converted from the unit's raw skill record, and computes the
 * effects of one skill hit on a target. The constructor casts the raw ids to enums and turns each
 * base parameter entry into a parameter map. ComputeSkillDamageFor applies damage, heal, ailment
 * and ailment cure for one such map, in that order, writing the results into the damage frame and
 * the damage args. IsReady and SetReady compare or fill the unit's current SP against the skill's
 * maximum gauge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CharacterSkill
{
	public BattleUnit Unit { get; private set; }

	// 技の一覧が入っています。[加算パラメータ,基準パラメータ]
	public List<BattleParamKeyMap> BaseParamList { get; private set; }

	public List<BattleParamKey> ChainBoostParam { get; private set; }

	// 技名
	public string SkillName { get; private set; }

	// スキルタイプ // 以下は技タイプに依存せずスキル自身が持つ情報.
	public UnitSkillType SkillType { get; private set; }

	// 対象情報（ライン, 単数, 全体）
	public UnitTargetType TargetType { get; private set; }

	// モーション種別（素振り, ジャンプ, 素振り2）
	public UnitMotionType MotionType { get; private set; }

	// 攻撃技の場合のレンジ（０，１，２，３，４）
	public UnitRange AttackRange { get; private set; }

	// 攻撃技の場合の射程距離
	public int AttackReach { get; private set; }

	// 0の時はスキル発動までの技がない
	public int HitCount
	{
		get
		{
			return this.BaseParamList.Count;
		}
	}
	private int maxSp; // 溜まるSPの最大値

	public int MaxSp
	{
		get
		{
			return this.maxSp;
		}
	}

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CharacterSkill(BattleUnit unit)
	{
		var skill = unit.Skill;
		// With no skill, only SkillType is set, to None. Unit, BaseParamList and ChainBoostParam
		// stay null, so members that read them need an instance built from a unit that has a
		// skill.
		if( skill == null )
		{
			this.SkillType = UnitSkillType.None;
			return;
		}

		this.Unit = unit;

		this.maxSp = skill.MaxGauge;

		SkillName = skill.Name;
		SkillType = (UnitSkillType)skill.TypeId;
		TargetType = (UnitTargetType)skill.TargetId;
		MotionType = (UnitMotionType)skill.MotionType;
		AttackRange = (UnitRange)skill.AtkRange;
		AttackReach = skill.AtkReach;

		// BaseParamMap must be a list of string-keyed dictionaries; any other shape makes these
		// casts throw InvalidCastException.
		var skillParam = (List<object>)skill.BaseParamMap;
		this.BaseParamList = new List<BattleParamKeyMap>( skillParam.Count );
		foreach (var param in skillParam)
		{
			BaseParamList.Add(new BattleParamKeyMap( (Dictionary<string, object>)param ));
		}

		// Each chain boost entry is converted with Convert.ToInt16 and then cast to the parameter
		// key enum.
		this.ChainBoostParam = ((List<object>)skill.ChainBoostParam).Select( key => (BattleParamKey)Convert.ToInt16( key ) ).ToList();
	}

	/// <summary>
	/// スキルのSPが最大値になっているかどうか.
	/// </summary>
	public bool IsReady()
	{
		return this.Unit.CurrentSp >= this.MaxSp;
	}

	public void SetReady()
	{
		this.Unit.CurrentSp = this.MaxSp;
	}

	public void ComputeSkillDamageFor( SkillActionCommand command, DamageFrame damageFrame, BattleUnit sourceUnit, BattleUnit targetUnit, BattleParamKeyMap param, ref DamageArgs damageArgs )
	{
		// 技に対するダメージ計算.
		if( param.HasDamage() )
		{
			var damage = BattleUtil.ComputeSkillDamage( sourceUnit, targetUnit, param, ref damageArgs );

			// ダメージをリストに追加
			damageFrame.damageList.Add(damage);

			// 後処理ダメージパラメータの計算.
			BattleUtil.ComputePostDamageParam( command.Snapshot, sourceUnit, damageFrame, damage, param, ref damageArgs );

			// MissではないならHitCountを増やす
			if (!damage.IsMiss)
			{
				damageArgs.hitCount++;

				targetUnit.computeData.damageHitCount++;
			}
		}

		// 回復に対するダメージ計算.
		if( this.HasHeal( param ) )
		{
			var finalDamage = BattleUtil.ComputeHealDamage( sourceUnit, targetUnit, param );

			// ダメージ情報を追加.
			damageFrame.AddDamage( finalDamage );

			// このバトルパートでのスナップ対象に登録( HPの反映を当該パートが終わった直後に行うため ).
			targetUnit.RegisterSnapshot( command.Snapshot );
			targetUnit.HealHpInServer( sourceUnit, finalDamage );
		}

		// 異常状態の親を持っている場合、判定と付与を行う.
		if( param.HasAilment() )
		{
			// The ailment judgement also receives the current chain count from the damage args.
			var ailment = BattleUtil.JudgeAilment( sourceUnit, targetUnit, param, damageArgs.chainCount );
			if( ailment != null )
			{
				// このバトルパートでのスナップ対象に登録( 異常状態の反映を当該パートが終わった直後に行うため ).
				targetUnit.RegisterSnapshot( command.Snapshot );

				// 異常状態を付与する.
				targetUnit.computeData.AddAilment( sourceUnit, ailment );
				// 異常状態を付与するダメージを作成する.
				var ailmentDamage = Damage.AilmentHit( targetUnit, ailment );
				damageFrame.AddDamage( ailmentDamage );
			}
			//異常状態付与も失敗した場合は、失敗したことを通知.
			else if( param.HasDamage() )
            {
				//ダメージがあるスキルの場合は、エフェクトのみ行う
				var ailmentDamage = Damage.EffectOnly( targetUnit, EffectType.None );
				damageFrame.AddDamage( ailmentDamage );
			}
			else
			{
				var ailmentDamage = Damage.Miss( targetUnit );
				damageFrame.AddDamage( ailmentDamage );
			}
		}

		// 異常状態解除.
		BattleUtil.ComputeCureAilments( command.Snapshot, damageFrame, sourceUnit, targetUnit, param );
	}

	/// <summary>
	/// A heal is detected only by the presence of the HealRate key, not by its value.
	/// </summary>
	public bool HasHeal( BattleParamKeyMap param )
	{
        if (param.ContainsKey(BattleParamKey.HealRate))
        {
			return true;
        }

		return false;
	}
}
