/*
 * Binds an HP slider gauge to one battle unit. Prepare hooks the unit's HP delegate and then calls
 * base preparation. Each HP change pushes GaugeHp into the slider and emits on the observable.
 * Teardown unhooks the delegate.
 */
using UnityEngine.UI;
using UniRx;
using System;

/// <summary>
/// ユニットのHPゲージモデル
/// </summary>
public class UnitHpGaugeModel : SliderGaugeModel
{
	/// <summary>対象ユニット</summary>
	private BattleUnit unit = null;

	/// <summary>変化後イベント</summary>
	Subject<UniRx.Unit> onValueChanged = new Subject<UniRx.Unit>();

	public UnitHpGaugeModel() { }

	public IObservable<UniRx.Unit> OnValueChanged()
	{
		return onValueChanged;
	}

	protected override int Value
	{
		get
		{
			return unit.GaugeHp;
		}
	}

	protected override int MaxValue
	{
		get
		{
			return unit.CurrentMaxHp;
		}
	}

	/// <summary>対象ユニットの設定</summary>
	public void Prepare(BattleUnit unit)
	{
		this.unit = unit;
		this.unit.hpDelegate += UpdateHp;
		Prepare();
	}

	/// <summary>片付け処理</summary>
	public void Teardown()
	{
		// Must be called after Prepare, against the same unit.
		unit.hpDelegate -= UpdateHp;
	}

	protected void UpdateHp(int diffInt)
	{
		UpdateValue(unit.GaugeHp);
		onValueChanged.OnNext(UniRx.Unit.Default);
	}
}
