/*
 * Calls gacha_info with the IsLogin flag under key a, sent as a bool that defaults to false.
 */
using System.Collections.Generic;


namespace API
{
	public class GachaInfoRequest:Request
	{
		public bool IsLogin { get; set; }
		public GachaInfoRequest()
		{
			Endpoint = "gacha_info";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", IsLogin);
			return result;
		}
	}
}
