/*
 * Parses a play area condition whose requirements (key d) and unlock item (key e) are nested
 * dictionaries, each handed to the FromHash of its own response type.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayAreaConditionResponse : Response
	{
		public PlayAreaConditionResponse()
		{
		}

		public int AreaId { get; private set; }

		public string Description
		{
			// Description is not stored. Each read calls LoadFromMaster with the area condition
			// description path and the current Id, so it depends on FromHash having already set
			// Id.
			get { return LoadFromMaster("masters/play_area_condition_description", Id); }
		}

		public int Id { get; private set; }
		public PlayAreaConditionRequirementsResponse Requirements { get; private set; }
		public PlayAreaConditionUnlockResponse UnlockItem { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			AreaId = (int)hash["a"];
			Id = (int)hash["c"];
			Requirements = new PlayAreaConditionRequirementsResponse();
			Requirements.FromHash((Dictionary<string, object>)hash["d"]);
			UnlockItem = new PlayAreaConditionUnlockResponse();
			UnlockItem.FromHash((Dictionary<string, object>)hash["e"]);
		}
	}
}
