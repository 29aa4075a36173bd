using System.Collections.Generic;

/// <summary>
/// ギルドバトル効果マスター
/// </summary>
public class GuildBattleAbilityMasterData {
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GuildBattleAbilityMasterData() {
	}
	
	/// <summary>
	/// 効果ゲージ
	/// </summary>
	/// <value>The ability gauge.</value>
	public List<object> AbilityGauge {
		get; private set;
	}
	
	/// <summary>
	/// バフ説明文
	/// </summary>
	/// <value>The description.</value>
	public string Description {
		get; private set;
	}
	
	/// <summary>
	/// 効果ID
	/// </summary>
	/// <value>ID</value>
	public int Id {
		get; private set;
	}
	
	/// <summary>
	/// Gets the level of the max.
	/// </summary>
	/// <value>The level of the max.</value>
	public int MaxLevel {
		get; private set;
	}
	
	/// <summary>
	/// Gets the name.
	/// </summary>
	/// <value>The name.</value>
	public string Name {
		get; private set;
	}

	/// <summary>
	/// Gets the target identifier.
	/// </summary>
	/// <value>The target identifier.</value>
	public int TargetId {
		get; private set;
	}	
	
	/// <summary>
	/// 効果時間（秒）
	/// </summary>
	/// <value>The time count.</value>
	public int TimeCount {
		get; private set;
	}
	
	/// <summary>
	/// Gets the type identifier.
	/// </summary>
	/// <value>The type identifier.</value>
	public int TypeId {
		get; private set;
	}
	
	/// <summary>
	/// 効果値
	/// </summary>
	/// <value>The values.</value>
	public List<object> Val {
		get; private set;
	}

	// 準備
	public void Prepare() {
		// Lists start empty rather than null until UpdateFromResponse replaces them.
		AbilityGauge = new List<object> ();
		Val = new List<object> ();
	}

	// 情報更新
	public void UpdateFromResponse(API.GuildBattleAbilityMasterDataResponse response) {
		// Every field is overwritten, and the previous values are not kept.
		AbilityGauge = response.AbilityGauge;
		Description = response.Description;
		Id = response.Id;
		MaxLevel = response.MaxLevel;
		Name = response.Name;
		TargetId = response.TargetId;
		TimeCount = response.TimeCount;
		TypeId = response.TypeId;
		Val = response.Val;
	}

	// 時間表記のテキストを取得
	public string GetTimeText() {

		// TimeCount is in seconds. 125 gives "2:05". Minutes never roll into hours, so 3600 gives
		// "60:00".
		int totalSecond = TimeCount;

		int minute = totalSecond / 60;
		int second = totalSecond % 60;

		// D2 pads the seconds to two digits.
		return string.Format("{0}:{1:D2}", minute, second);
	}
}
