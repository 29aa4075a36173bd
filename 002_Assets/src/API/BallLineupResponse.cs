/*
 * Reads one lineup entry in which only the name ("a") and rarity ("b") are required; every other
 * field is read only if its key exists.
 */
using System.Collections.Generic;

namespace API
{
	public class BallLineupResponse : Response
	{
		public int AttributeId { get; private set; }

		public string Id { get; private set; }

		public int MaxAtk { get; private set; }

		public int MaxHp { get; private set; }

		public string Name { get; private set; }

		public int RarityId { get; private set; }

		public int RealmId { get; private set; }

		public int Speed { get; private set; }

		public int TypeId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// An absent key leaves the default, 0 for the int fields and null for Id, so a sent 0
			// cannot be told apart from a missing value.
			if (hash.ContainsKey("c"))
			{
				this.AttributeId = (int)hash["c"];
			}
			if (hash.ContainsKey("d"))
			{
				// Id is read as a string here, so the boxed value must be a string, not a number.
				this.Id = (string)hash["d"];
			}
			if (hash.ContainsKey("g"))
			{
				this.MaxAtk = (int)hash["g"];
			}
			if (hash.ContainsKey("h"))
			{
				this.MaxHp = (int)hash["h"];
			}
			this.Name = (string)hash["a"];
			this.RarityId = (int)hash["b"];
			if (hash.ContainsKey("e"))
			{
				this.RealmId = (int)hash["e"];
			}
			if (hash.ContainsKey("i"))
			{
				this.Speed = (int)hash["i"];
			}
			if (hash.ContainsKey("f"))
			{
				this.TypeId = (int)hash["f"];
			}
		}
	}
}
