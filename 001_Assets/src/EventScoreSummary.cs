/*
 * Fills the event score panel from an EventContext: total points, the next point bonus with its
 * item icon and needed points, a progress bar toward that bonus, and an optional caution line. A
 * page calls Prepare when it activates. It subscribes to OnClickPointDetailAsObservable to open
 * the bonus list.
 */
using System;
using UniRx;
using UnityEngine;

public class EventScoreSummary : MonoBehaviour
{
	[SerializeField]
	private UIButton detailButton;

	[SerializeField]
	private UILabel pointLabel;

	[SerializeField]
	private PrefabAnchor nextBonusIconAnchor;

	[SerializeField]
	private UILabel nextBonusLabel;

	[SerializeField]
	private UILabel nextBonusPointLabel;

	[SerializeField]
	private UISlider progressSlider;

	[SerializeField]
	private UILabel progressLabel;

	[SerializeField]
	private GameObject achievementIconObject;

	[SerializeField]
	private UILabel cautionLabel;

	private ItemIconPart nextBonusIcon;

	public void Prepare(EventContext context)
	{
		pointLabel.text = string.Format("{0} pt", context.UserData.Point.ToString("N0"));
		API.PointBonusResponse nextPointBonus = context.GetNextPointBonus();
		ItemIconPart itemIconPart = nextBonusIconAnchor.GetInstance<ItemIconPart>();
		itemIconPart.Prepare((ItemType)nextPointBonus.ItemTypeId, nextPointBonus.ChildMasterId, nextPointBonus.Params);
		nextBonusLabel.text = string.Format("{0}×{1}", nextPointBonus.Name, nextPointBonus.Count);
		string text = string.Format("{0}pt", nextPointBonus.NecessaryPoint.ToString("N0"));
		if (context.IsReceivedAllPointBonuses())
		{
			// Once every point bonus is received, the needed-point text becomes a dash. The icon
			// and name still come from GetNextPointBonus.
			text = "- pt";
		}
		nextBonusPointLabel.text = text;
		achievementIconObject.SetActive(false);
		float num = nextPointBonus.NecessaryPoint;
		// Points are capped at the bonus threshold, so with 1500 points against 1000 the slider
		// reads 1.0 and the label reads 1,000/1,000.
		float value = Mathf.Min(context.UserData.Point, num);
		progressSlider.value = value / num;
		progressLabel.text = string.Format("達成度 {0}/{1}", value.ToString("N0"), num.ToString("N0"));
		bool flag = !string.IsNullOrEmpty(context.UserData.Caution);
		cautionLabel.gameObject.SetActive(flag);
		if (flag)
		{
			cautionLabel.text = context.UserData.Caution;
		}
	}

	public IObservable<UniRx.Unit> OnClickPointDetailAsObservable()
	{
		return detailButton.OnClickAsObservable();
	}
}
