/*
 * Builds the body for the "quest_start" endpoint from ten caller-set properties, each under its
 * own letter key from "a" to "j". The constructor gives the three id lists empty values, so they
 * are sent as empty lists unless replaced. CompanionUnitId is sent as null if unset, and the
 * numeric and bool fields as 0 or false.
 */
using System.Collections.Generic;
using API;

namespace API
{
	public class QuestStartRequest : Request
	{
		public QuestStartRequest()
		{
			Endpoint = "quest_start";
			CompanionIds = new List<System.Object>();
			MultiUnitIds = new List<System.Object>();
			MultiUserIds = new List<System.Object>();
		}

		public List<System.Object> CompanionIds { get; set; }
		public string CompanionUnitId { get; set; }
		public int CompanionUnitMasterId { get; set; }
		public int GameType { get; set; }
		public bool IsEditor { get; set; }
		public List<System.Object> MultiUnitIds { get; set; }
		public int MultiUserCount { get; set; }
		public List<System.Object> MultiUserIds { get; set; }
		public int PartyId { get; set; }
		public int QuestId { get; set; }

		public override Dictionary<string, System.Object> ToHash()
		{
			var PostData = new Dictionary<string, System.Object>();
			PostData.Add("a", CompanionIds);
			PostData.Add("i", CompanionUnitId);
			PostData.Add("j", CompanionUnitMasterId);
			PostData.Add("b", GameType);
			PostData.Add("c", IsEditor);
			PostData.Add("d", MultiUnitIds);
			PostData.Add("e", MultiUserCount);
			PostData.Add("f", MultiUserIds);
			PostData.Add("g", PartyId);
			PostData.Add("h", QuestId);
			return PostData;
		}
	}
}
