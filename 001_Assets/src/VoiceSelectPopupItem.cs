/// <summary>
/// Popup list row whose label Prepare fills with a voice response's name.
/// </summary>
public class VoiceSelectPopupItem : SelectListPopupItem
{
	[UnityEngine.SerializeField]
	UILabel nameLabel;
	
	public void Prepare(API.SystemVoiceResponse response)
	{
		nameLabel.text = response.Name;
	}
}
