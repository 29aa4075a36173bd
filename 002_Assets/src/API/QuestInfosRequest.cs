/*
 * Body for the "quest_infos" endpoint, carrying a difficulty type id under "a" and a stage id
 * under "b"; both are sent as 0 if never set.
 */
using System.Collections.Generic;
using API;

namespace API
{
	public class QuestInfosRequest : Request
	{
		public QuestInfosRequest()
		{
			Endpoint = "quest_infos";
		}

		public int DifficultTypeId { get; set; }
		public int StageId { get; set; }

		public override Dictionary<string, System.Object> ToHash()
		{
			var PostData = new Dictionary<string, System.Object>();
			PostData.Add("a", DifficultTypeId);
			PostData.Add("b", StageId);
			return PostData;
		}
	}
}
