/*
 * Sends the PartnerInfos list under key "a" to save_partner.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePartnerRequest : Request
	{
		public List<object> PartnerInfos { get; set; }

		public SavePartnerRequest ()
		{
			Endpoint = "save_partner";
			// Starts empty so entries can be added before ToHash is called.
			PartnerInfos = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", PartnerInfos);

			return hash;
		}
	}
}
