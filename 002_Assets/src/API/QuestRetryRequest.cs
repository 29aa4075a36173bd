/*
 * Body for the "quest_retry" endpoint, using the same keys as the resume body: quest id "a",
 * session id "b" and game type "c". Only the endpoint name differs.
 */
using System.Collections.Generic;
using API;

namespace API
{
	public class QuestRetryRequest : Request
	{
		public QuestRetryRequest()
		{
			Endpoint = "quest_retry";
		}

		public int GameType { get; set; }
		public int QuestId { get; set; }
		public string QuestSessionId { get; set; }

		public override Dictionary<string, System.Object> ToHash()
		{
			var PostData = new Dictionary<string, System.Object>();
			PostData.Add("c", GameType);
			PostData.Add("a", QuestId);
			PostData.Add("b", QuestSessionId);
			return PostData;
		}
	}
}
