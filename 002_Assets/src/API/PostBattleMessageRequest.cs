/*
 * Posts a battle message: ToHash puts LastChatMessageId under key a and the message text under key
 * b of a fresh dictionary.
 */
namespace API
{
	using System.Collections.Generic;

	public class PostBattleMessageRequest : Request
	{
		public PostBattleMessageRequest()
		{
			Endpoint = "post_battle_message";
		}

		public string LastChatMessageId { get; set; }
		public string Message { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", LastChatMessageId);
			hash.Add("b", Message);
			return hash;
		}
	}
}
