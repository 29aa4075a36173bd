using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// マルチルーム
	/// </summary>
	public class MultiRoomResponse : Response
	{
		/// <summary>
		/// バトルスピード
		/// </summary>
		public int BattleSpeed { get; private set; }

		/// <summary>
		/// 称号情報
		/// </summary>
		public DegreeResponse Degree { get; private set; }

		/// <summary>
		/// フレンドのみ入室可能フラグ
		/// </summary>
		public bool FriendOnly { get; private set; }

		/// <summary>
		/// ギルドメンバーのみ入室可能フラグ
		/// </summary>
		public bool GuildOnly { get; private set; }

		/// <summary>
		/// ホストユーザー
		/// </summary>
		public RoomUserResponse HostUser { get; private set; }

		/// <summary>
		/// プライベート部屋のフラグ
		/// </summary>
		public bool IsPrivate { get; private set; }

		/// <summary>
		/// 最大入室人数
		/// </summary>
		public int MaxPlayerCount { get; private set; }

		/// <summary>
		/// パーティ募集(公開フラグ)
		/// </summary>
		public int PartyRecruit { get; private set; }

		/// <summary>
		/// パスワード
		/// </summary>
		public string Password { get; private set; }

		/// <summary>
		/// プレイスタイル
		/// </summary>
		public int PlayStyle { get; private set; }

		/// <summary>
		/// 入室している人数
		/// </summary>
		public int PlayerCount { get; private set; }

		/// <summary>
		/// クエストID
		/// </summary>
		public int QuestId { get; private set; }

		/// <summary>
		/// ルームID
		/// </summary>
		public string RoomId { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			this.BattleSpeed = (int)hash["c"];
			// "m", "a" and "g" are optional. When they are absent, Degree, HostUser and Password
			// stay null.
			if (hash.ContainsKey("m"))
			{
				this.Degree = new DegreeResponse();
				this.Degree.FromHash((Dictionary<string, object>)hash["m"]);
			}
			this.FriendOnly = (bool)hash["d"];
			this.GuildOnly = (bool)hash["e"];
			// HostUser is built only when "a" is present, so readers must check it for null.
			if (hash.ContainsKey("a"))
			{
				this.HostUser = new RoomUserResponse();
				this.HostUser.FromHash((Dictionary<string, object>)hash["a"]);
			}
			this.IsPrivate = (bool)hash["l"];
			// MaxPlayerCount ("k") and PlayerCount ("i") are taken as sent. Nothing here checks
			// that PlayerCount stays within MaxPlayerCount.
			this.MaxPlayerCount = (int)hash["k"];
			this.PartyRecruit = (int)hash["f"];
			if (hash.ContainsKey("g"))
			{
				this.Password = (string)hash["g"];
			}
			this.PlayStyle = (int)hash["h"];
			this.PlayerCount = (int)hash["i"];
			this.QuestId = (int)hash["j"];
			// RoomId is required and read from "b".
			this.RoomId = (string)hash["b"];
		}
	}
}
