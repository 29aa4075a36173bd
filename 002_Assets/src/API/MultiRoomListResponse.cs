/*
 * Decodes the room list reply, turning each hash in the list under key "a" into a
 * MultiRoomResponse.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiRoomListResponse
	/// </summary>
	public class MultiRoomListResponse : Response
	{
		/// <summary>
		/// ルーム情報
		/// </summary>
		public List<MultiRoomResponse> RoomList { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			this.RoomList = new List<MultiRoomResponse>();
			// Every element must be a Dictionary<string, object>; any other element type throws
			// InvalidCastException during the cast.
			foreach (var v in (List<object>)hash["a"])
			{
				var res = new MultiRoomResponse();
				res.FromHash((Dictionary<string, object>)v);
				this.RoomList.Add(res);
			}
		}
	}
}
