/*
 * Reads a leader skill with a raw parameter map from "a" and required id, name, target and type
 * integers.
 */
using System.Collections.Generic;

namespace API {
	public class LeaderSkillResponse : Response {
		public LeaderSkillResponse() {
		}
		public Dictionary<string, object> BaseParamMap { get; private set; }
		/// <summary>
		/// Description is not stored; each read calls LoadFromMaster with the current Id, so it is
		/// looked up again every time and depends on Id being set by FromHash first.
		/// </summary>
		public string Description {
			get {
				return LoadFromMaster("masters/leader_skill_description", Id);
			}
		}
		public int Id { get; private set; }
		public string Name { get; private set; }
		public int TargetId { get; private set; }
		public int TypeId { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BaseParamMap = (Dictionary<string, object>)hash["a"];
			this.Id = (int)hash["c"];
			this.Name = (string)hash["d"];
			this.TargetId = (int)hash["e"];
			this.TypeId = (int)hash["f"];
		}
	}
}
