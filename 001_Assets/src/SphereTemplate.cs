using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// スフィアの種類ごとの効果.
/// </summary>
public class SphereTemplate
{
	public static readonly int MAGIC_ATTACK_DAMAGE = 300;
	public static readonly float HEAL_PER_MAX = 0.2f;
	public static readonly int SKILL_CHARGE_VALUE = 30;

	public static readonly SphereTemplate Blank = new SphereTemplate(0, SphereType.None, 0);

	public static readonly List<SphereTemplate> Templates = new List<SphereTemplate> {
		new SphereTemplate(1, SphereType.Attack, 40),
		new SphereTemplate(2, SphereType.Heal, 35),
		new SphereTemplate(3, SphereType.Charge, 25),
	};

	public readonly int id;
	public readonly SphereType type;

	/// <summary>出やすさ(重み).</summary>
	public readonly int weight;

	SphereTemplate(int id, SphereType type, int weight)
	{
		this.id = id;
		this.type = type;
		this.weight = weight;
	}

	public static SphereTemplate Find(int id)
	{
		return Templates.FirstOrDefault(template => template.id == id) ?? Blank;
	}

	public static string GetIconSpriteName(SphereTemplate template, int strength)
	{
		return string.Format("Sphere{0}_{1}", (int)template.type, Mathf.Max(strength, 1));
	}

	/// <summary>
	/// 発動した時の効果をコマンドのダメージフレームに積む(サーバー側の値も変える).
	/// </summary>
	public void ComputeDamage(Sphere sphere, SphereActivateCommand command)
	{
		var sourceUnit = command.SourceUnit;
		var battle = command.Battle;
		var frame = command.AddDamageFrame();
		int strength = Mathf.Max(sphere.Strength, 1);

		switch (type) {
		case SphereType.Attack:
			foreach (var target in battle.GetEnemyParty(sourceUnit).LiveUnits) {
				var damage = Damage.NormalDamage(target);
				damage.Amount = MAGIC_ATTACK_DAMAGE * strength;
				target.RegisterSnapshot(command.Snapshot);
				target.DamageHpInServer(sourceUnit, damage);
				frame.AddDamage(damage);
			}
			break;

		case SphereType.Heal:
			foreach (var target in battle.GetAllyParty(sourceUnit).LiveUnits) {
				var heal = BattleUtil.ComputeHealPerMax(target, HEAL_PER_MAX * strength);
				target.RegisterSnapshot(command.Snapshot);
				target.HealHpInServer(sourceUnit, heal);
				frame.AddDamage(heal);
			}
			break;

		case SphereType.Charge:
			foreach (var target in battle.GetAllyParty(sourceUnit).LiveUnits) {
				target.RegisterSnapshot(command.Snapshot);
				target.CurrentSp += SKILL_CHARGE_VALUE * strength;
				frame.AddDamage(Damage.EffectOnly(target, EffectType.Cure));
			}
			break;
		}
	}
}
