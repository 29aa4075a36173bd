/*
 * Event information header that sets a chapter background and a status line chosen by the event
 * state. It exposes the detail and bonus-unit buttons as click streams for the owning page.
 */
using System;
using UniRx;
using UnityEngine;

public class EventInformation : MonoBehaviour
{
	[SerializeField]
	private UILabel sessionLabel;

	[SerializeField]
	private UIButton bonusUnitButton;

	[SerializeField]
	private UIButton detailButton;

	[SerializeField]
	private UI2DSprite backgroundSprite;

	private EventContext context;

	public void Prepare(EventContext context)
	{
		this.context = context;
		Sprite sprite = SingletonMonoBehaviour<ResourceService>.Instance.LoadSprite($"Sprites/Quest/StageSelect/Area{context.ChapterId}");
		backgroundSprite.sprite2D = sprite;
		sessionLabel.text = GetSessionLabel(context);
	}

	private string GetSessionLabel(EventContext context)
	{
		// Open and Break share the end-date text, and Closing shows the close time instead. Any
		// other state gives an empty string.
		switch (context.State)
		{
		case EventContext.EventState.Pending:
			return "イベントはまだ開催されていません。";
		case EventContext.EventState.Open:
		case EventContext.EventState.Break:
		{
			DateTime endAt = context.EndAt;
			// The surrounding text and TimeTools.DATETIME_FORMAT form one custom format string
			// passed to DateTime.ToString.
			return endAt.ToString($"開催期間 {TimeTools.DATETIME_FORMAT}まで");
		}
		case EventContext.EventState.Counting:
			return "ランキング集計中です";
		case EventContext.EventState.Closing:
			return context.EventCloseAt.ToString($"結果発表期間 {TimeTools.DATETIME_FORMAT}まで");
		case EventContext.EventState.Disable:
			return "イベントは終了しました";
		default:
			return string.Empty;
		}
	}

	public IObservable<UniRx.Unit> OnClickDetailAsObservable()
	{
		return detailButton.OnClickAsObservable();
	}

	public IObservable<UniRx.Unit> OnClickBonusUnitAsObservable()
	{
		return bonusUnitButton.OnClickAsObservable();
	}
}
