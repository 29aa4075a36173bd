/*
 * Builds the read_tips payload, sending the caller-set Size as the only entry under "a".
 */
using System.Collections.Generic;

namespace API
{
	public class ReadTipsRequest : Request
	{
		public ReadTipsRequest() { Endpoint = "read_tips"; }

		public int Size { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", Size);
			return hash;
		}
	}
}
