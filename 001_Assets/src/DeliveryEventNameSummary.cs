using UnityEngine;

public class DeliveryEventNameSummary : MonoBehaviour
{
	/// <summary>Title label.</summary>
	[SerializeField]
	private UILabel titleLabel;

	/// <summary>Prepare the specified context.</summary>
	public void Prepare(EventContext context)
	{
		// Shows the event name from the context as the title.
		this.titleLabel.text = context.Name;
	}
}
