/*
 * Builds the payload for the raise_upper_limit endpoint, sending the caller-set Type as the only
 * entry under key "a".
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class RaiseUpperLimitRequest : Request
	{
		public RaiseUpperLimitRequest() { Endpoint = "raise_upper_limit"; }

		public int Type { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", Type);
			return hash;
		}
	}
}
