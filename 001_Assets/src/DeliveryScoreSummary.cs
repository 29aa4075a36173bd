/*
 * Shows delivery progress as a level label, a fill slider and a delivered/needed count, or a
 * max-level display once the needed count is reached.
 */
using UnityEngine;

public class DeliveryScoreSummary : MonoBehaviour
{
	[SerializeField]
	UILabel levelLabel;

	[SerializeField]
	UISlider countSlider;

	[SerializeField]
	UILabel countLabel;

	public void Prepare(EventContext context)
	{
		EventContext.DeliveryEventUser userDeliveryData = context.UserDeliveryData;
		// Example: 3 of 10 delivered gives a slider value of 0.3 and "3/10". A needed count of
		// zero with nothing delivered goes to the max branch, so that division is skipped.
		if (userDeliveryData.DeliveredCount < userDeliveryData.NecessaryCount)
		{
			levelLabel.text = $"納品所 Lv.{userDeliveryData.Level}";
			countSlider.value = (float)userDeliveryData.DeliveredCount / (float)userDeliveryData.NecessaryCount;
			countLabel.text = $"{userDeliveryData.DeliveredCount}/{userDeliveryData.NecessaryCount}";
		}
		else
		{
			levelLabel.text = "納品所 Lv.MAX";
			countSlider.value = 1f;
			countLabel.text = "- / -";
		}
	}
}
