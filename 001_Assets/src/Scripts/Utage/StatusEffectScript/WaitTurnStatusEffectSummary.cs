using System.Collections.Generic;

public class WaitTurnStatusEffectSummary : StatusEffectSummary<WaitTurnStatusEffect>
{
	/// <summary> コンストラクタ </summary>
	public WaitTurnStatusEffectSummary()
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
