using System.Collections.Generic;

public class GuardStatusEffectSummary : StatusEffectSummary<GuardStatusEffectContent>
{
	public GuardStatusEffectSummary()
	{
		Initialize();
	}

	#region プロパティ

	/// <summary> ガード率上昇率 </summary>
	public float GuardBoostRate { get; private set; } = 0f;

	/// <summary> ガード時回復 割合 </summary>
	public float GuardHealRate { get; private set; } = 0f;

	/// <summary> ガード時回復 値下限 </summary>
	public int GuardHealLimit { get; private set; } = int.MaxValue;

	/// <summary> ガード時反撃 割合 </summary>
	public float GuardReflectRate { get; private set; } = 0f;

	/// <summary> ガード時反撃 値下限 </summary>
	public int GuardReflectLimit { get; private set; } = int.MaxValue;

	/// <summary> 防御時のアビスポイント加算値 </summary>
	public int CutWtValue { get; private set; } = 0;

	/// <summary> 防御時のSPチャージ加算値 </summary>
	public int SpChargeValue { get; private set; } = 0;

	#endregion

	/// <summary> 初期化 </summary>
	public override void Initialize()
	{
		GuardBoostRate = 0f;

		GuardHealRate = 0f;
		GuardHealLimit = int.MaxValue;

		GuardReflectRate = 0f;
		GuardReflectLimit = int.MaxValue;

		CutWtValue = 0;
		SpChargeValue = 0;
	}

	public override void Aggregate(List<GuardStatusEffectContent> statusEffects)
	{
		CacheStatusEffects(new List<StatusEffectContent>(statusEffects), false);
		Initialize();

		foreach (var statusEffec in StatusEffectList)
		{
			GuardBoostRate += statusEffec.guardBoostRate;

			CutWtValue += statusEffec.cutWtValue;

			SpChargeValue += statusEffec.spChargeValue;

			GuardHealRate += statusEffec.guardHealRate;
			GuardHealLimit = CompareDmgLimit(GuardHealLimit, statusEffec.guardHealLimit);

			GuardReflectRate += statusEffec.guardReflectRate;
			GuardReflectLimit = CompareDmgLimit(GuardReflectLimit, statusEffec.guardReflectLimit);
		}
	}

	/// <summary> ガード時に回復するかどうか </summary>
	public bool HasGuardHeal => GuardHealRate > 0f;

	/// <summary> ガード時に反撃するかどうか </summary>
	public bool HasGuardReflect => GuardReflectRate > 0f;

	#region プライベートメソッド

	/// <summary> ガード時の消費の値同士を比較して、値が大きい方を採用する処理 </summary>
	static int CompareDmgLimit(int a, int b)
	{
		// a, bのどちらかが消費なしの場合: 消費ありに合わせる
		if (a == int.MaxValue)
		{
			return b;
		}
		if (b == int.MaxValue)
		{
			return a;
		}
		// a, bのどちらも消費ありの場合: 値が大きい方に合わせる
		return a >= b ? a : b;
	}

	#endregion
}
