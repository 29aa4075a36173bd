using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiRoomCreateRequest
	/// </summary>
	public class MultiRoomCreateRequest : Request
	{
		/// <summary cref="global::API.MultiRoomCreateRequest" />
		public MultiRoomCreateRequest()
		{
			this.Endpoint = "multi_room_create";
		}

		/// <summary>
		/// バトルスピード
		/// </summary>
		public int BattleSpeed { get; set; }

		/// <summary>
		/// フレンドのみ入室可能フラグ
		/// </summary>
		public bool FriendOnly { get; set; }

		/// <summary>
		/// ギルドメンバーのみ入室可能フラグ
		/// </summary>
		public bool GuildOnly { get; set; }

		/// <summary>
		/// プライベート部屋のフラグ
		/// </summary>
		public bool IsPrivate { get; set; }

		/// <summary>
		/// 最大入室人数
		/// </summary>
		public int MaxPlayerCount { get; set; }

		/// <summary>
		/// パーティ募集(公開フラグ)
		/// </summary>
		public int PartyRecruit { get; set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// プレイスタイル
		/// </summary>
		public int PlayStyle { get; set; }

		/// <summary>
		/// クエストID
		/// </summary>
		public int QuestId { get; set; }

		/// <summary>
		/// バージョン
		/// </summary>
		public string Version { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			// Every field is always sent, including a null Password. Flags and numbers left unset
			// go out as false and 0.
			ret.Add("i", this.BattleSpeed);
			ret.Add("b", this.FriendOnly);
			ret.Add("c", this.GuildOnly);
			ret.Add("m", this.IsPrivate);
			ret.Add("l", this.MaxPlayerCount);
			ret.Add("j", this.PartyRecruit);
			// Password uses "n" and Version "o" here, while MultiRoomListRequest uses "e" and "n".
			// The two maps are not interchangeable.
			ret.Add("n", this.Password);
			ret.Add("k", this.PlayStyle);
			ret.Add("h", this.QuestId);
			ret.Add("o", this.Version);

			return ret;
		}
	}
}
