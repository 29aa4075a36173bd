/*
 * Decodes the room-creation reply by parsing the nested hash under key "a" into a new
 * MultiRoomResponse.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MultiRoomCreateResponse
	/// </summary>
	public class MultiRoomCreateResponse : Response
	{
		/// <summary>
		/// ルーム情報
		/// </summary>
		public MultiRoomResponse Room { get; private set; }

		/// <summary cref="Response.FromHash" />
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			// The room key is required, and a missing key throws KeyNotFoundException.
			this.Room = new MultiRoomResponse();
			this.Room.FromHash((Dictionary<string, object>)hash["a"]);
		}
	}
}
