/*
 * Builds the regalia_favorite payload, sending the Regalias list, which is created empty in the
 * constructor, as the only entry under "a".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaFavoriteRequest : Request
	{
		public RegaliaFavoriteRequest()
		{
			Endpoint = "regalia_favorite";
			Regalias = new List<object>();
		}

		public List<object> Regalias { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", Regalias);
			return hash;
		}
	}
}
