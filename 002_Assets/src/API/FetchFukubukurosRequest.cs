/*
 * Targets the fetch_fukubukuros endpoint and sends an empty body, since ToHash adds no keys.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchFukubukurosRequest:Request
	{
		public FetchFukubukurosRequest()
		{
			Endpoint = "fetch_fukubukuros";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
