using System.Collections.Generic;

public class MoveWaveStatusEffectSummary : StatusEffectSummary<MoveWaveStatusEffect>
{
	/// <summary> コンストラクタ </summary>
	public MoveWaveStatusEffectSummary()
	{
		Initialize();
	}

	/// <summary> 初期化 </summary>
	public void Initialize()
	{
	}

	public void Aggregate(List<StatusEffectContent> statusEffects)
	{
		CacheStatusEffects(statusEffects, false);
		Initialize();
	}
}
