/*
 * Parses a play stage condition: the id from key b, nested requirements from key c and the stage
 * id from key d.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayStageConditionResponse : Response
	{
		public PlayStageConditionResponse()
		{
		}

		public string Description
		{
			// Each read of Description calls LoadFromMaster with the stage condition description
			// path and Id. Id is 0 until FromHash runs.
			get { return LoadFromMaster("masters/play_stage_condition_description", Id); }
		}

		public int Id { get; private set; }
		public PlayStageConditionRequirementsResponse Requirements { get; private set; }
		public int StageId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Id = (int)hash["b"];
			Requirements = new PlayStageConditionRequirementsResponse();
			Requirements.FromHash((Dictionary<string, object>)hash["c"]);
			StageId = (int)hash["d"];
		}
	}
}
