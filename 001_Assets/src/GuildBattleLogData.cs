/// <summary>
/// [モデル] ギルドバトルログデータ
/// </summary>
public class GuildBattleLogData  {

	/// <summary>
	/// ID
	/// </summary>
	public string Id{ get; private set; }
	/// <summary>
	/// メッセージ
	/// </summary>
	public string Message{ get; private set; }
	/// <summary>
	/// ユーザー名
	/// </summary>
	public string UserName{ get; private set; }
	/// <summary>
	/// ログタイプ
	/// </summary>
	public int Type{ get; private set; }
	/// <summary>
	/// 色コード
	/// </summary>
	public string ColorCode{ get; private set; }
	/// <summary>
	/// ログ作成時間
	/// </summary>
	public int CreatedAt{ get; private set; }

	/// <summary>
	/// 色コードありメッセージ
	/// </summary>
	public string MessageWithColorCode {
		get {
			// Without a colour code the text is returned unwrapped.
			if (string.IsNullOrEmpty(this.ColorCode)) {
				return this.Message;
			}

			// Wraps the text in a colour tag closed by "[-]". For example, ColorCode "ff0000" and
			// Message "Hi" give "[ff0000]Hi[-]".
			return string.Format("[{0}]{1}[-]", this.ColorCode, this.Message);
		}
	}

	/// <summary>
	/// 色コードありユーザー名
	/// </summary>
	public string UserNameWithColorCode {
		get {
			if (string.IsNullOrEmpty(this.ColorCode)) {
				return this.UserName;
			}
			
			return string.Format("[{0}]{1}[-]", this.ColorCode, this.UserName);
		}
	}

	/// <summary>
	/// レスポンスによる上書き
	/// </summary>
	/// <param name="response">レスポンス</param>
	public void UpdateFromResponse(API.FetchBattleLogResponse response)
	{
		this.Id = response.Id;
		this.Message = response.Message;
		this.UserName = response.UserName;
		this.ColorCode = response.ColorCode;
		this.CreatedAt = response.CreatedAt;
	}

}
