/// <summary>
/// ユーザーアビリティ取得時のデータ
/// </summary>
public class GuildBattleUserAbilityFetchData {

	/// <summary>
	/// 使用可能時間（unixタイムスタンプ）
	/// </summary>
	/// <value>The available_at.</value>
	public long AvailableAt { get; private set; }

	/// <summary>
	/// 現在のアビリティが使用可能かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
	public bool IsAvailable {
		get {
			// Both values are unix timestamps. The ability is usable once AvailableAt is at or
			// before now, so 0 means usable at once.
			long current = TimeTools.UnixTime();
			// 有効期限が切れていない
			if (this.AvailableAt > current) {
				return false;
			}
			
			return true;
		}
	}

	public void UpdateFromResponse(API.FetchBattleUserAbilityResponse response)
	{
		this.AvailableAt = response.AvailableAt;
	}
}
