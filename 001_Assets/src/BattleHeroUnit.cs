/*
 * Builds a battle-time unit from a Unit by copying its stats into the BattleUnit base. It then
 * derives passive effects, per-hit attack parameters and the active skill. The initialize calls
 * run in a fixed order after all fields are copied, and dummy units skip the attack and skill
 * setup. Create first turns a server unit response into a Hero.
 */
using System.Collections.Generic;

public class BattleHeroUnit : BattleUnit
{
	public override int CurrentMaxSp
	{
		get
		{
			if (ActiveSkill != null)
			{
				return ActiveSkill.MaxSp;
			}
			// Without an active skill, the SP cap falls back to the current HP cap.
			return CurrentMaxHp;
		}
	}

	public BattleHeroUnit(Unit unit)
		: base(unit)
	{
		base.Id = unit.Id;
		base.MasterId = unit.MasterId;
		base.Type = unit.Type;
		base.MaxHp = unit.MaxHp;
		base.MaxSp = unit.MaxSp;
		base.SkillLevel = unit.SkillLevel;
		base.Attack = unit.Attack;
		base.MaxActionCount = unit.MaxActionCount;
		base.ActionCount = unit.ActionCount;
		if (unit.PartnerIds != null)
		{
			// Partner and belonging ids are copied into new lists, so later changes to the source
			// unit's lists do not reach this battle unit.
			base.PartnerIds = new List<string>(unit.PartnerIds.Count);
			foreach (string partnerId in unit.PartnerIds)
			{
				base.PartnerIds.Add(partnerId);
			}
		}
		if (unit.BelongingIds != null)
		{
			base.BelongingIds = new List<string>(unit.BelongingIds.Count);
			foreach (string belongingId in unit.BelongingIds)
			{
				base.BelongingIds.Add(belongingId);
			}
		}
		base.BelongingStatus = unit.BelongingStatus;
		base.DfRate = unit.DfRate;
		base.Speed = unit.Speed;
		base.Genre = unit.Genre;
		base.PositionId = unit.PositionId;
		base.Hp = unit.Hp;
		base.Sp = unit.Sp;
		base.BaseCriticalRate = 0f;
		base.DropItem = unit.DropItem;
		base.Level = unit.Level;
		base.Exp = unit.Exp;
		base.TotalExp = unit.TotalExp;
		base.NextExp = unit.NextExp;
		base.SkillExp = unit.SkillExp;
		base.SkillTotalExp = unit.SkillTotalExp;
		base.SkillNextExp = unit.SkillNextExp;
		base.EvolutionMaps = unit.EvolutionMaps;
		base.Status = unit.Status;
		base.Abilities = new List<UnitAbility>();
		foreach (UnitAbility ability in unit.Abilities)
		{
			base.Abilities.Add(ability);
		}
		base.AttackBonus = unit.AttackBonus;
		base.DefenceBonus = unit.DefenceBonus;
		base.DefenseBonus = unit.DefenseBonus;
		if (unit.IsMonster)
		{
			base.Master = unit.Master;
		}
		// Each step relies on the fields copied above. The ability and regalia steps end by
		// setting CurrentHp to CurrentMaxHp after adding their effects, so the unit starts at its
		// current HP cap.
		Initialize();
		InitializeAbilityEffects();
		InitializeRegaliaEffects();
		InitializeAttackParamList();
		InitializeSkillList();
	}

	public static BattleHeroUnit Create(API.UserUnitResponse response)
	{
		Hero unit = Hero.Create(response);
		return new BattleHeroUnit(unit);
	}

	private void InitializeAttackParamList()
	{
		if (!base.IsDummy)
		{
			// There is one parameter map per attack rate: rates 1.0 and 0.5 give two maps, with
			// DmgRate set to 1.0 and 0.5.
			base.attackParamList = new List<BattleParamKeyMap>(AttackRates.Count);
			foreach (float attackRate in AttackRates)
			{
				BattleParamKeyMap battleParamKeyMap = new BattleParamKeyMap();
				battleParamKeyMap.SetValue(BattleParamKey.DmgRate, attackRate);
				base.attackParamList.Add(battleParamKeyMap);
			}
		}
	}

	private void InitializeSkillList()
	{
		if (!base.IsDummy)
		{
			base.ActiveSkillList.Add(new CharacterSkill(this));
			base.CurrentSp = 0;
		}
	}

	private void InitializeAbilityEffects()
	{
		foreach (UnitAbility ability in Abilities)
		{
			base.PassiveStatusEffect.AddAbility(ability);
		}
		base.CurrentHp = CurrentMaxHp;
	}

	private void InitializeRegaliaEffects()
	{
		if (RegaliaIds != null)
		{
			foreach (Regalia regalia in Regalias)
			{
				base.PassiveStatusEffect.AddRegalia(regalia);
			}
			base.CurrentHp = CurrentMaxHp;
		}
	}
}
