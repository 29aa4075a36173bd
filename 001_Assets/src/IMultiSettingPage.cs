/// <summary>
/// Room settings page: exposes room parameters and handles create, search, cancel and detail
/// actions.
/// </summary>
public interface IMultiSettingPage
{
	RoomParameter Parameter { get; }

	void OnCreateRoom(RoomParameter roomParameter);
	void OnSearchRoom();
	void OnCancelSimple();
	void OnCancelSimpleAndConfirmCureStamina();
	void OnOpenDetail();
	void OnCancelDetail();
}
