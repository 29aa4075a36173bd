/// <summary>
/// Notified with the StampSelectItem when a stamp is clicked.
/// </summary>
public interface IStampSelectObserver
{
	void OnClickStamp(StampSelectItem stamp);
}
