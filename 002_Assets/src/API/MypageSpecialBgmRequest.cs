/*
 * Sets the endpoint to mypage_special_bgm in the constructor, and ToHash returns a new empty
 * dictionary, so the request adds no parameters.
 */
namespace API
{
	using System.Collections.Generic;

	public class MypageSpecialBgmRequest : Request
	{
		public MypageSpecialBgmRequest()
		{
			Endpoint = "mypage_special_bgm";
		}

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
