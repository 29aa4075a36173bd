/// <summary>
/// [モデル] ギルドバトルフィールド情報データ
/// </summary>
public class GuildBattleInformationData {

	/// <summary>
	/// 敵ギルドデータ
	/// </summary>
	public GuildBattleGuildData EnemyGuild { get; private set; }
	/// <summary>
	/// 自分のギルドデータ
	/// </summary>
	public GuildBattleGuildData AllyGuild{get; private set; }
	/// <summary>
	/// ユーザー情報データ
	/// </summary>
	public GuildBattleUserInfoData UserInfo { get; private set; }

	/// <summary>
	/// 準備メソッド
	/// </summary>
	public void Prepare()
	{
		// This must run before UpdateFromResponse, or that call throws NullReferenceException on
		// the null children.
		this.EnemyGuild = new GuildBattleGuildData();
		this.AllyGuild = new GuildBattleGuildData();
		this.UserInfo = new GuildBattleUserInfoData();

		// Each guild is told whether it is the ally side, so the two calls must not be swapped.
		this.EnemyGuild.Prepare(false);
		this.AllyGuild.Prepare(true);
		this.UserInfo.Prepare();
	}

	/// <summary>
	/// レスポンスによる上書き
	/// </summary>
	/// <param name="response">レスポンス</param>
	public void UpdateFromResponse(API.BattleInformationsResponse response)
	{
		this.EnemyGuild.UpdateFromResponse(response.EnemyGuild);
		// The response names the player's own guild "Guild", not "AllyGuild".
		this.AllyGuild.UpdateFromResponse(response.Guild);
		this.UserInfo.UpdateFromResponse(response.UserInfo);
	}

}
