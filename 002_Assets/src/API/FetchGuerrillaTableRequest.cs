/*
 * Targets the fetch_guerrilla_table endpoint; the request carries no parameters, so ToHash returns
 * an empty dictionary.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchGuerrillaTableRequest:Request
	{
		public FetchGuerrillaTableRequest()
		{
			Endpoint = "fetch_guerrilla_table";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			return result;
		}
	}
}
