/*
 * Calls gacha_detail with Id under key a; an unset Id is sent as 0.
 */
using System.Collections.Generic;


namespace API
{
	public class GachaDetailRequest:Request
	{
		public int Id { get; set; }
		public GachaDetailRequest()
		{
			Endpoint = "gacha_detail";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", Id);
			return result;
		}
	}
}
