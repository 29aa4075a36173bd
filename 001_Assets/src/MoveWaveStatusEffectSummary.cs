/*
 * Only caches move-wave status effects through the base class, and Initialize has nothing to
 * reset.
 */
using System.Collections.Generic;

public class MoveWaveStatusEffectSummary : StatusEffectSummary<MoveWaveStatusEffectContent>
{
	/// <summary> コンストラクタ </summary>
	public MoveWaveStatusEffectSummary()
	{
		Initialize();
	}

	/// <summary> 初期化 </summary>
	public override void Initialize()
	{
	}

	public override void Aggregate(List<MoveWaveStatusEffectContent> statusEffects)
	{
		// Copies into a base-typed list, because List<T> isn't covariant.
		CacheStatusEffects(new List<StatusEffectContent>(statusEffects), false);
		Initialize();
	}
}
