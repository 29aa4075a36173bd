/*
 * Builds the body for the "quest_result" endpoint from caller-set properties, mapping each to a
 * short key in ToHash. The constructor gives Hash, ScoreData and SecretCodes empty collections, so
 * the body carries empty containers unless a caller replaces them. CompanionId and QuestSessionId
 * have no default and go out as null if unset.
 */
using System.Collections.Generic;
using API;

namespace API
{
	public class QuestResultRequest : Request
	{
		public QuestResultRequest()
		{
			Endpoint = "quest_result";
			Hash = new Dictionary<string, System.Object>();
			ScoreData = new Dictionary<string, System.Object>();
			SecretCodes = new List<System.Object>();
		}

		public int ChainCount { get; set; }
		public bool Cleared { get; set; }
		public string CompanionId { get; set; }
		public int GameType { get; set; }
		public int GuardSuccessCount { get; set; }
		public Dictionary<string, System.Object> Hash { get; set; }
		public bool IsCheat { get; set; }
		public int MaxCombo { get; set; }
		public int QuestId { get; set; }
		public string QuestSessionId { get; set; }
		public Dictionary<string, System.Object> ScoreData { get; set; }
		public List<System.Object> SecretCodes { get; set; }

		public override Dictionary<string, System.Object> ToHash()
		{
			// A new dictionary is built on each call, and the twelve keys are distinct, so Add
			// never meets a duplicate.
			var PostData = new Dictionary<string, System.Object>();
			PostData.Add("a", ChainCount);
			PostData.Add("b", Cleared);
			PostData.Add("g", CompanionId);
			PostData.Add("h", GameType);
			PostData.Add("c", GuardSuccessCount);
			PostData.Add("l", Hash);
			PostData.Add("k", IsCheat);
			PostData.Add("d", MaxCombo);
			PostData.Add("e", QuestId);
			PostData.Add("f", QuestSessionId);
			PostData.Add("j", ScoreData);
			PostData.Add("i", SecretCodes);
			return PostData;
		}
	}
}
