using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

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
