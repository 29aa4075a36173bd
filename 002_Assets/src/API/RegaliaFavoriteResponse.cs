/*
 * Parses a reply carrying regalia records, building one RegaliaResponse for each entry in the list
 * under key "a".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaFavoriteResponse : Response
	{
		public RegaliaFavoriteResponse()
		{
		}

		public List<RegaliaResponse> UpdatedRegalias { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// The list is replaced on every call, so parsing again discards earlier entries; a
			// missing key "a" throws KeyNotFoundException.
			UpdatedRegalias = new List<RegaliaResponse>();
			foreach (object item in (List<object>)hash["a"])
			{
				RegaliaResponse regaliaResponse = new RegaliaResponse();
				regaliaResponse.FromHash((Dictionary<string, object>)item);
				UpdatedRegalias.Add(regaliaResponse);
			}
		}
	}
}
