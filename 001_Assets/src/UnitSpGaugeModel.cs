/*
 * Drives an SP slider from a battle unit and shows an effect when SP is full. Prepare subscribes
 * UpdateSp to the unit's SP delegate and Teardown unsubscribes, so the two must be paired. Each
 * real change shows the gauge, updates the slider, stops the effect when below max and publishes
 * OnValueChanged; only OnComplete starts the effect.
 */
using System;
using UnityEngine;

public class UnitSpGaugeModel : SliderGaugeModel
{
	[SerializeField]
	private UISprite spMaxSprite;

	[SerializeField]
	private Animator spMaxAnimator;

	private BattleUnit unit;

	private UniRx.Subject<UniRx.Unit> onValueChanged = new UniRx.Subject<UniRx.Unit>();

	public IObservable<UniRx.Unit> OnValueChanged()
	{
		return this.onValueChanged;
	}

	protected override int Value
	{
		get
		{
			return this.unit.CurrentSp;
		}
	}

	protected override int MaxValue
	{
		get
		{
			return this.unit.CurrentMaxSp;
		}
	}
	
	public void Prepare(BattleUnit unit)
	{
		this.unit = unit;
		this.unit.spDelegate += this.UpdateSp;
		Prepare();

		this.StopSpMaxAnimatoin();
	}

	public void Teardown()
	{
		this.unit.spDelegate -= this.UpdateSp;
		this.unit = null;
	}

	protected void UpdateSp(int value)
	{
		// Values equal to the shown one are skipped, so repeated SP events don't notify again.
		if ((int)this.CurrentValue == value) return;

		this.gameObject.SetActive(true);
		this.UpdateValue(value);

		if (value < this.MaxValue) this.StopSpMaxAnimatoin();

		onValueChanged.OnNext(UniRx.Unit.Default);
	}

	private void PlaySpMaxAnimatoin()
	{
		this.spMaxSprite.gameObject.SetActive(true);
		this.spMaxAnimator.enabled = true;
	}

	private void StopSpMaxAnimatoin()
	{
		this.spMaxAnimator.enabled = false;
		this.spMaxSprite.gameObject.SetActive(false);
	}

	protected override void OnComplete()
	{
		// アクティブスキル発動可能かつSP最大かつSP値が増える変化だった場合はエフェクトを再生する
		// (NGUIが0に帳尻合わせるせいで最大値との数値比較が複数のフレームに跨がってしまい完了直後で比較するとずれることがあるため、完了直後に戻してもらう)
		if (Value >= MaxValue && unit.IsActiveSkillReady)
			PlaySpMaxAnimatoin();
	}
}
