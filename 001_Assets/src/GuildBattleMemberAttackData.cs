/// <summary>
/// Holder for one member's guild-battle attack record; UpdateFromResponse overwrites all four
/// values from the server response.
/// </summary>
public class GuildBattleMemberAttackData {
	
	public int Base { get; private set; }
	
	public int Point { get; private set; }
	
	public int UnitId { get; private set; }

	public string UserId { get; private set; }

	public void UpdateFromResponse (API.FetchBattleMemberAttackResponse response)
	{
		Base = response.Base;
		Point = response.Point;
		UnitId = response.UnitId;
		UserId = response.UserId;
	}

}
