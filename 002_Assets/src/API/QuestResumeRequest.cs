/*
 * Body for the "quest_resume" endpoint: quest id under "a", session id under "b" and game type
 * under "c". QuestSessionId is sent as null if never set.
 */
using System.Collections.Generic;
using API;

namespace API
{
	public class QuestResumeRequest : Request
	{
		public QuestResumeRequest()
		{
			Endpoint = "quest_resume";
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
