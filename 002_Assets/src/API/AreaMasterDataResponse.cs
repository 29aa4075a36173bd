/*
 * Fills one area master entry with chapter id, display order, id, two flags, name and prefix, plus
 * an optional play condition. Both flags must arrive as boxed bools.
 */
using System.Collections.Generic;

namespace API
{
	public class AreaMasterDataResponse : Response
	{
		public int ChapterId { get; private set; }

		public int DisplayOrder { get; private set; }

		public int Id { get; private set; }

		public bool IsExistClearBonus { get; private set; }

		public bool Last { get; private set; }

		public string Name { get; private set; }

		public string NamePrefix { get; private set; }

		public PlayAreaConditionResponse PlayAreaCondition { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.ChapterId = (int)hash["a"];
			this.DisplayOrder = (int)hash["b"];
			this.Id = (int)hash["c"];
			this.IsExistClearBonus = (bool)hash["d"];
			this.Last = (bool)hash["e"];
			this.Name = (string)hash["f"];
			this.NamePrefix = (string)hash["h"];
			// Only "g" may be absent, and PlayAreaCondition then stays null; each of the other
			// keys throws KeyNotFoundException when missing.
			if (hash.ContainsKey("g"))
			{
				this.PlayAreaCondition = new PlayAreaConditionResponse();
				this.PlayAreaCondition.FromHash((Dictionary<string, object>)hash["g"]);
			}
		}
	}
}
