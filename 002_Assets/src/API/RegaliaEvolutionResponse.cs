/*
 * Unpacks an evolution result: the ids of removed regalias, the updated regalias and optional
 * update entries, with nested objects parsed by their own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEvolutionResponse : Response
	{
		public RegaliaEvolutionResponse() : base() { }

		public List<object> RemoveRegaliaIds { get; private set; }
		public List<RegaliaResponse> UpdateRegalias { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Kept as the raw list from the hash, with untyped elements.
			RemoveRegaliaIds = (List<object>)hash["a"];
			UpdateRegalias = new List<RegaliaResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["b"]) {
				var value = new RegaliaResponse();
				value.FromHash(entry);
				UpdateRegalias.Add(value);
			}
			// Updates is null when "c" is missing.
			if (hash.ContainsKey("c")) {
				Updates = new List<UpdateInfoResponse>();
				foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
					var value = new UpdateInfoResponse();
					value.FromHash(entry);
					Updates.Add(value);
				}
			}
		}
	}
}
