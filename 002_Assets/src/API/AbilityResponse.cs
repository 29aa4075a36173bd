/*
 * Unpacks one ability record from a server hash with single-letter keys, storing ids, level limits
 * and raw parameter maps. The description is not in the hash but is fetched from master data by
 * Id.
 */
using System.Collections.Generic;

namespace API
{
	public class AbilityResponse : Response
	{
		public int Id { get; private set; }

		public string Name { get; private set; }

		public string Description
		{
			get
			{
				// Looked up on every read using Id, so it only finds the right entry after
				// FromHash has set Id; before that, Id is 0.
				return this.LoadFromMaster("masters/ability_description", this.Id);
			}
		}

		public Dictionary<string, object> BaseParamMap { get; private set; }

		public Dictionary<string, object> GrowParamMap { get; private set; }

		public int MaxLevel { get; private set; }

		public int TargetId { get; private set; }

		public int TimingId { get; private set; }

		public int TypeId { get; private set; }

		public List<object> LvupTable { get; private set; }

		public int IsShowStatusParam { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BaseParamMap = (Dictionary<string, object>)hash["a"];
			this.GrowParamMap = (Dictionary<string, object>)hash["c"];
			this.Id = (int)hash["d"];
			this.IsShowStatusParam = (int)hash["e"];
			this.LvupTable = (List<object>)hash["f"];
			this.MaxLevel = (int)hash["g"];
			this.Name = (string)hash["h"];
			this.TargetId = (int)hash["i"];
			this.TimingId = (int)hash["j"];
			this.TypeId = (int)hash["k"];
		}
	}
}
