/*
 * Reads an acquired item's count and its item key, parsing the nested key hash under "b" through
 * the key's own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class AcquireItemResponse : Response
	{
		public int Count { get; private set; }

		public ItemKeyResponse ItemKey { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Count = (int)hash["a"];
			this.ItemKey = new ItemKeyResponse();
			this.ItemKey.FromHash((Dictionary<string, object>)hash["b"]);
		}
	}
}
