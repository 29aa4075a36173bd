/*
 * Turns the "a" list of the reply into TipResponse objects in the same order; an empty list gives
 * an empty Tips.
 */
using System.Collections.Generic;

namespace API
{
	public class ReadTipsResponse : Response
	{
		public ReadTipsResponse() : base() { }

		public List<TipResponse> Tips { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Tips = new List<TipResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["a"]) {
				var value = new TipResponse();
				value.FromHash(entry);
				Tips.Add(value);
			}
		}
	}
}
