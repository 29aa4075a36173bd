/// <summary>
/// [モデル] ユーザーアビリティデータ
/// </summary>
public class GuildBattleUserAbilityData {

	/// <summary>
	/// 装備してない時のアビリティID
	/// </summary>
	private readonly int NOT_EQUIPPED_ID = -1;

	/// <summary>
	/// 必要アビリティゲージ
	/// </summary>
	public int AbilityGauge { get; private set; }

	/// <summary>
	/// アビリティ説明
	/// </summary>
	public string Description { get; private set; }

	/// <summary>
	/// アディリティID
	/// </summary>
	public int Id { get; private set; }

	/// <summary>
	/// レベル
	/// </summary>
	public int Level { get; private set; }

	/// <summary>
	/// アビリティ名
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// ゲージ進捗度
	/// </summary>
	public int Progress { get; private set; }

	/// <summary>
	/// アビリティ有効時間
	/// </summary>
	public int TimeCount { get; private set; }

	/// <summary>
	/// アビリティゲージが足りているかどうか
	/// </summary>
	/// <returns><c>true</c> if this ability gauge is reached; otherwise, <c>false</c>.</returns>
	public bool IsEnoughGauge {
		get {
			// Exact equality already counts as enough. For example, Progress 100 against
			// AbilityGauge 100 gives true.
			if (this.Progress < this.AbilityGauge) {
				return false;
			}

			return true;
		}
	}

	/// <summary>
	/// アビリティを装備しているかどうか
	/// </summary>
	/// <returns><c>true</c> アビリティを装備している場合 / <c>false</c> アビリティを装備していない場合</returns>
	public bool IsEquipped {
		get {
			return this.Id != NOT_EQUIPPED_ID;
		}
	}

	/// <summary>
	/// レスポンスによる上書き
	/// </summary>
	/// <param name="response">ユーザーアビリティのレスポンス</param>
	public void UpdateFromResponse(API.BattleInformationUserAbilityResponse response)
	{
		if (response == null) {
			// Only Id is reset. Gauge, name, level and the other fields keep their previous
			// values.
			this.Id = this.NOT_EQUIPPED_ID;
			return;
		}
		
		this.AbilityGauge = response.AbilityGauge;
		this.Description = response.Description;
		this.Id = response.Id;
		this.Level = response.Level;
		this.Name = response.Name;
		this.Progress = response.Progress;
		this.TimeCount = response.TimeCount;
	}

	public string GetIcon()
	{
		// The icon is keyed by Id, so an unequipped ability gives a path ending in "/-1".
		return string.Format("{0}/{1}", GuildBattleService.GUILD_ABILITY_ASSET_BUNDLE_PATH, this.Id);
	}

	public void ResetProgress()
	{
		// Only Progress is cleared. The required gauge and the ability itself stay.
		this.Progress = 0;
	}
}
