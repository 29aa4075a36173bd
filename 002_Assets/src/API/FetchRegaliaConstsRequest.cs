/*
 * Targets fetch_regalia_consts with no parameters; ToHash returns a new, empty dictionary each
 * time it is called.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchRegaliaConstsRequest:Request
	{
		public FetchRegaliaConstsRequest()
		{
			Endpoint = "fetch_regalia_consts";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
