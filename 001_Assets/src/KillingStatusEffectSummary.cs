/*
 * Sums on-kill status effects: after caching the list, it resets, adds up each effect's heal per
 * max HP and gathers every non-null ailment.
 */
using System.Collections.Generic;

public class KillingStatusEffectSummary : StatusEffectSummary<KillingStatusEffectContent>
{
	/// <summary> コンストラクタ </summary>
	public KillingStatusEffectSummary()
	{
		// Created before Initialize, which clears it.
		AilmentList = new List<Ailment>();
		Initialize();
	}

	#region プロパティ

	public float HealPerMaxHp { get; private set; } = 0;

	public List<Ailment> AilmentList { get; private set; }

	#endregion

	/// <summary> 初期化 </summary>
	public override void Initialize()
	{
		HealPerMaxHp = 0;
		AilmentList.Clear();
	}

	public override void Aggregate(List<KillingStatusEffectContent> statusEffects)
	{
		CacheStatusEffects(new List<StatusEffectContent>(statusEffects), false);
		// Resetting after caching keeps totals from an earlier call from adding up.
		Initialize();

		foreach (var statusEffec in StatusEffectList)
		{
			HealPerMaxHp += statusEffec.healPerMaxHp;
			if (statusEffec.ailment != null)
			{
				AilmentList.Add(statusEffec.ailment);
			}
		}
	}
}
