/*
 * Reads an area clear bonus: area id, count, id, progress percentage, and the rewarded item, whose
 * nested hash under "d" is parsed as an ItemMasterResponse. All five keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class AreaClearBonusResponse : Response
	{
		public int AreaId { get; private set; }

		public int Count { get; private set; }

		public int Id { get; private set; }

		public ItemMasterResponse Item { get; private set; }

		public int ProgressPercentage { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.AreaId = (int)hash["a"];
			this.Count = (int)hash["b"];
			this.Id = (int)hash["c"];
			this.Item = new ItemMasterResponse();
			this.Item.FromHash((Dictionary<string, object>)hash["d"]);
			this.ProgressPercentage = (int)hash["e"];
		}
	}
}
