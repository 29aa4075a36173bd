/*
 * Targets fetch_regalias and sends no parameters, so the body built by ToHash is empty.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchRegaliasRequest:Request
	{
		public FetchRegaliasRequest()
		{
			Endpoint = "fetch_regalias";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
