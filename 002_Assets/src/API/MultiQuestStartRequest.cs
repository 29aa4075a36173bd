using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiQuestStartRequest
	/// </summary>
	public class MultiQuestStartRequest : Request
	{
		/// <summary cref="global::API.MultiQuestStartRequest" />
		public MultiQuestStartRequest()
		{
			this.Endpoint = "multi_quest_start";
			// Lists start empty, so ToHash never sends null for them unless a caller assigns null.
			this.UnitIds = new List<object>();
			this.UserIds = new List<object>();
		}

		/// <summary>
		/// エディタで開始確認
		/// </summary>
		public bool IsEditor { get; set; }

		/// <summary>
		/// クエストID
		/// </summary>
		public int QuestId { get; set; }

		/// <summary>
		/// ルームID
		/// </summary>
		public string RoomId { get; set; }

		/// <summary>
		/// ユニットリスト
		/// </summary>
		public List<object> UnitIds { get; set; }

		/// <summary>
		/// マルチユーザー数
		/// </summary>
		public int UserCount { get; set; }

		/// <summary>
		/// マルチユーザーリスト
		/// </summary>
		public List<object> UserIds { get; set; }

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			var ret = new Dictionary<string, object>();

			// Keys run from "b" to "g"; no "a" is sent.
			ret.Add("g", this.IsEditor);
			ret.Add("b", this.QuestId);
			ret.Add("f", this.RoomId);
			// The list objects themselves go into the map, so changes made to them before sending
			// still appear in the request.
			ret.Add("c", this.UnitIds);
			ret.Add("d", this.UserCount);
			ret.Add("e", this.UserIds);

			return ret;
		}
	}
}
