/// <summary>
/// [モデル] ユーザー情報
/// </summary>
public class GuildBattleUserInfoData {

	/// <summary>
	/// ユーザーアビリティ
	/// </summary>
	public GuildBattleUserAbilityData UserAbility{ get; private set; }

	/// <summary>
	/// 準備メソッド
	/// </summary>
	public void Prepare()
	{
		this.UserAbility = new GuildBattleUserAbilityData();
	}

	/// <summary>
	/// レスポンスによる上書き
	/// </summary>
	/// <param name="response">ユーザー情報のレスポンス</param>
	public void UpdateFromResponse(API.BattleInformationUserInfoResponse response)
	{
		// Prepare must run first. A null Ability marks the user as having nothing equipped.
		this.UserAbility.UpdateFromResponse(response.Ability);
	}
}
