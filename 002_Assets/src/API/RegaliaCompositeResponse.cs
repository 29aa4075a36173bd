/*
 * Unpacks a composite result: the ids of removed regalias, a success type code, the updated
 * regalias and optional update entries.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaCompositeResponse : Response
	{
		public RegaliaCompositeResponse() : base() { }

		public List<object> RemoveRegaliaIds { get; private set; }
		public int SuccessType { get; private set; }
		public List<RegaliaResponse> UpdateRegalias { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Stored as the raw list from the hash, without copying or converting it.
			RemoveRegaliaIds = (List<object>)hash["a"];
			// Unboxed as int, so other numeric types throw.
			SuccessType = (int)hash["b"];
			UpdateRegalias = new List<RegaliaResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
				var value = new RegaliaResponse();
				value.FromHash(entry);
				UpdateRegalias.Add(value);
			}
			// Updates is null when "d" is missing; keys "a" to "c" are required.
			if (hash.ContainsKey("d")) {
				Updates = new List<UpdateInfoResponse>();
				foreach (Dictionary<string, object> entry in (List<object>)hash["d"]) {
					var value = new UpdateInfoResponse();
					value.FromHash(entry);
					Updates.Add(value);
				}
			}
		}
	}
}
