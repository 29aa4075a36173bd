/*
 * Reads a base effect in which every key is optional, so an empty hash leaves Description and Name
 * null and the numbers at 0.
 */
using System.Collections.Generic;

namespace API
{
	public class BaseEffectResponse : Response
	{
		public string Description { get; private set; }

		public int Level { get; private set; }

		public float MaxVal { get; private set; }

		public float MinVal { get; private set; }

		public string Name { get; private set; }

		public int TypeId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				this.Description = (string)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				this.Level = (int)hash["b"];
			}
			if (hash.ContainsKey("c"))
			{
				// The min and max values must be boxed floats; a boxed double or int under "c" or
				// "d" throws InvalidCastException.
				this.MaxVal = (float)hash["c"];
			}
			if (hash.ContainsKey("d"))
			{
				this.MinVal = (float)hash["d"];
			}
			if (hash.ContainsKey("e"))
			{
				this.Name = (string)hash["e"];
			}
			if (hash.ContainsKey("f"))
			{
				this.TypeId = (int)hash["f"];
			}
		}
	}
}
