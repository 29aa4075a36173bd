/*
 * Builds the body for the fetch_battles call. It maps the battle id, the last chat and system
 * message ids and the last request time to keys a through d.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchBattlesRequest:Request
	{
		public string BattleId { get; set; }
		public FetchBattlesRequest()
		{
			Endpoint = "fetch_battles";
		}
		public string LastChatMessageId { get; set; }
		public int LastRequestAt { get; set; }
		public string LastSystemMessageId { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", BattleId);
			result.Add("b", LastChatMessageId);
			result.Add("c", LastRequestAt);
			result.Add("d", LastSystemMessageId);
			return result;
		}
	}
}
