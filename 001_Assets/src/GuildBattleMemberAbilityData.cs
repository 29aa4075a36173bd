/// <summary>
/// Holds one guild-battle member's ability as sent by the server. UpdateFromResponse copies the
/// response fields, builds Unit from the unit id through the GuildBattle singleton's
/// CreateDefenseArt, and sets IsMyself when the user id equals the current player's id.
/// </summary>
public class GuildBattleMemberAbilityData {
	
	public string Description { get; private set; }
	
	public bool IsEnemy { get; private set; }

	public int Level { get; private set; }

	public string Name { get; private set; }

	public int UnitId { get; private set; }

	public string UserId { get; private set; }

	public Unit Unit { get; private set; }

	public bool IsMyself { get; private set; }

	public void UpdateFromResponse (API.FetchBattleMemberAbilityResponse response)
	{
		Description = response.Description;
		IsEnemy = response.IsEnemy;
		Level = response.Level;
		Name = response.Name;
		UnitId = response.UnitId;
		UserId = response.UserId;
		Unit = SingletonMonoBehaviour <GuildBattle>.Instance.CreateDefenseArt (response.UnitId);
		IsMyself = UserId == SingletonMonoBehaviour <UserService>.Instance.Player.Id;
	}
}
