using System.Linq;
using UnityEngine;

/// <summary>
/// 新しいスフィアを作る. 種類はパーティの出現率補正を掛けた重みで選ぶ.
/// </summary>
public abstract class SphereGenerator
{
	public static readonly int DEFAULT_MAX_COST = 100;

	protected SphereGenerator(Battle battle)
	{
		Battle = battle;
	}

	protected Battle Battle { get; private set; }

	protected abstract int MaxCost { get; }

	public Sphere Put(int playerIndex)
	{
		var template = SelectTemplate();
		return new Sphere(Battle.SphereStore.GenerateSphereId(), playerIndex, template, MaxCost, 1);
	}

	SphereTemplate SelectTemplate()
	{
		var fieldStatusEffect = Battle.HeroParty.FieldStatusEffect;
		var weights = SphereTemplate.Templates
			.Select(template => template.weight * (1f + fieldStatusEffect.GetSphereIncidenceUpRate(template.type)))
			.ToList();
		float total = weights.Sum();
		float value = Random.Range(0f, total);
		for (int i = 0; i < weights.Count; i++) {
			if (value < weights[i]) {
				return SphereTemplate.Templates[i];
			}
			value -= weights[i];
		}
		return SphereTemplate.Templates.Last();
	}
}

/// <summary>
/// ソロ用: 1人で溜める.
/// </summary>
public class SoloSphereGenerator : SphereGenerator
{
	public SoloSphereGenerator(Battle battle) : base(battle)
	{
	}

	protected override int MaxCost { get { return DEFAULT_MAX_COST; } }
}

/// <summary>
/// マルチ用: 全員のガードで溜まるので、人数分だけ多く要る.
/// </summary>
public class MultiSphereGenerator : SphereGenerator
{
	public MultiSphereGenerator(Battle battle) : base(battle)
	{
	}

	protected override int MaxCost { get { return DEFAULT_MAX_COST * Mathf.Max(Battle.PlayerCount, 1); } }
}
