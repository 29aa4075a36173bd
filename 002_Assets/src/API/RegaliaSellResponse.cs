/*
 * Parses the reply to a regalia sale: the coin value under "a", the removed regalia ids under "b"
 * as a raw list, and optional update entries under "c".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaSellResponse : Response
	{
		public RegaliaSellResponse()
		{
		}

		public int Coin { get; private set; }

		public List<object> RemoveRegaliaIds { get; private set; }

		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Coin = (int)hash["a"];
			RemoveRegaliaIds = (List<object>)hash["b"];
			// Without "c", Updates stays null rather than empty.
			if (hash.ContainsKey("c"))
			{
				Updates = new List<UpdateInfoResponse>();
				foreach (object item in (List<object>)hash["c"])
				{
					UpdateInfoResponse updateInfoResponse = new UpdateInfoResponse();
					updateInfoResponse.FromHash((Dictionary<string, object>)item);
					Updates.Add(updateInfoResponse);
				}
			}
		}
	}
}
