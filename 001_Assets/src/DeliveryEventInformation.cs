using System;
using UnityEngine;
using UniRx;

public class DeliveryEventInformation : MonoBehaviour
{
	/// <summary>Label.</summary>
	[SerializeField]
	private UILabel sessionLabel;

	/// <summary>Bonus unit button.</summary>
	[SerializeField]
	private UIButton bonusUnitButton;

	/// <summary>Detail button.</summary>
	[SerializeField]
	private UIButton detailButton;

	/// <summary>Gacha detail button.</summary>
	[SerializeField]
	private UIButton gachaDetailButton;

	/// <summary>Context.</summary>
	private EventContext context;

	/// <summary>Prepare the specified context.</summary>
	public void Prepare(EventContext context)
	{
		this.context = context;
		this.sessionLabel.text = this.GetSessionLabel(context);
	}

	/// <summary>Gets the session label.</summary>
	private string GetSessionLabel(EventContext context)
	{
		switch (context.State)
		{
			case EventContext.EventState.Pending:
				return "イベントはまだ開催されていません。";
			case EventContext.EventState.Open:
			case EventContext.EventState.Break:
				var endAt = context.EndAt;
				return endAt.ToString("開催期間 {0}まで".F(TimeTools.DATETIME_FORMAT));
			case EventContext.EventState.Counting:
				return string.Empty;
			case EventContext.EventState.Closing:
				return context.EventCloseAt.ToString("納品期間 {0}まで".F(TimeTools.DATETIME_FORMAT));
			case EventContext.EventState.Disable:
				return "イベントは終了しました";
		}
		return string.Empty;
	}

	/// <summary>Ons the click detail as observable.</summary>
	public IObservable<UniRx.Unit> OnClickDetailAsObservable()
	{
		return this.detailButton.OnClickAsObservable();
	}

	/// <summary>Ons the click bonus unit as observable.</summary>
	public IObservable<UniRx.Unit> OnClickBonusUnitAsObservable()
	{
		return this.bonusUnitButton.OnClickAsObservable();
	}

	/// <summary>Ons the click gacha detail as observable.</summary>
	public IObservable<UniRx.Unit> OnClickGachaDetailAsObservable()
	{
		return this.gachaDetailButton.OnClickAsObservable();
	}

}
