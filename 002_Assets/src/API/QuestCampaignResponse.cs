/*
 * Reads a quest campaign's begin and end integers, name, target quest type list and type id from
 * keys a to e. TargetQuestType keeps the raw object list.
 */
namespace API
{
	using System.Collections.Generic;

	public class QuestCampaignResponse : Response
	{
		public QuestCampaignResponse()
		{
		}

		public int BeginAt { get; private set; }
		public int EndAt { get; private set; }
		public string Name { get; private set; }
		public List<object> TargetQuestType { get; private set; }
		public int TypeId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			BeginAt = (int)hash["a"];
			EndAt = (int)hash["b"];
			Name = (string)hash["c"];
			TargetQuestType = (List<object>)hash["d"];
			TypeId = (int)hash["e"];
		}
	}
}
