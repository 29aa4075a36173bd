/*
 * Asks fetch_simple_message_paragraph for a scenario by sending ScenarioId under key a; an unset
 * id goes out as 0.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchSimpleMessageParagraphRequest:Request
	{
		public FetchSimpleMessageParagraphRequest()
		{
			Endpoint = "fetch_simple_message_paragraph";
		}
		public int ScenarioId { get; set; }
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", ScenarioId);
			return result;
		}
	}
}
