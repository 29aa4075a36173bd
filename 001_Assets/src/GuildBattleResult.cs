/// <summary>
/// [モデル] ギルドバトルリザルトデータ
/// </summary>
public class GuildBattleResult {

	/// <summary>
	/// 変化したレートポイント
	/// </summary>
	public int ChangeRating{ get; private set; }
	/// <summary>
	/// 現在のレートポイント
	/// </summary>
	public int Rating{ get; private set; }
	/// <summary>
	/// 結果ID
	/// </summary>
	public int ResultId{ get; private set; }

	/// <summary>
	/// リザルトを取得できたか（true: バトルの結果はない false:バトルの結果がある）
	/// </summary>
	public bool IsPlay{ get; set; }

	/// <summary>
	/// 結果
	/// </summary>
	public GuildBattleHistoryResult Result { get; private set; }

	public GuildBattleResult(){
		// IsPlay is inverted: true means no result is held yet.
		this.IsPlay = true;
	}

	public GuildBattleResult(API.GuildBattleResultResponse response){
		this.UpdateFromResponse(response);
	}
	/// <summary>
	/// レスポンスによる上書き
	/// </summary>
	/// <param name="response">ギルドバトルのリザルト情報レスポンス</param>
	public void UpdateFromResponse(API.GuildBattleResultResponse response)
	{
		this.ChangeRating = response.ChangeRating;
		this.Rating = response.Rating;
		this.ResultId = response.ResultId;
		// Once a response arrives, IsPlay is false, meaning a result exists.
		this.IsPlay = false;
		
		// ResultId is cast without checking, so unknown ids produce unnamed enum values.
		this.Result = (GuildBattleHistoryResult)this.ResultId;
	}
}
