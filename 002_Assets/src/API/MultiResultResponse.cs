/*
 * Decodes the multi-player result reply. The friend-application user IDs are kept as a raw list.
 * First-meeting bonuses and users are each parsed element by element into child responses, and the
 * first-meeting count is unboxed as an int.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiResultResponse
	/// </summary>
	public class MultiResultResponse : Response
	{
		/// <summary>
		/// フレンド申請可能ユーザーIDリスト
		/// </summary>
		public List<object> CanFriendApplicationUserIds { get; private set; }

		/// <summary>
		/// 初回プレイ者ボーナスリスト
		/// </summary>
		public List<DropItemResponse> FirstMeetingBonuses { get; private set; }

		/// <summary>
		/// 初回プレイ回数
		/// </summary>
		public int FirstMeetingCount { get; private set; }

		/// <summary>
		/// ユーザー情報
		/// </summary>
		public List<PlayerInformationResponse> Users { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// This list is stored as received, without conversion, so its elements keep whatever
			// types the decoded hash gave them.
			this.CanFriendApplicationUserIds = (List<object>)hash["d"];

			this.FirstMeetingBonuses = new List<DropItemResponse>();
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new DropItemResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.FirstMeetingBonuses.Add(res);
			}

			this.FirstMeetingCount = (int)hash["b"];

			this.Users = new List<PlayerInformationResponse>();
			foreach (var v in (List<object>)hash["c"])
			{
				var res = new PlayerInformationResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.Users.Add(res);
			}
		}
	}
}
