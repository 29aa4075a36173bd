/*
 * Builds the mypage_animation_asset_name request, which sends no parameters.
 */
using System.Collections.Generic;

namespace API
{
	/// <summary>
	/// MypageAnimationAssetNameRequest
	/// </summary>
	public class MypageAnimationAssetNameRequest : Request
	{
		/// <summary cref="global::API.MypageAnimationAssetNameRequest" />
		public MypageAnimationAssetNameRequest()
		{
			this.Endpoint = "mypage_animation_asset_name";
		}

		/// <summary cref="Request.ToHash" />
		public override Dictionary<string, object> ToHash()
		{
			// Returns a new empty dictionary on each call, so the request always has a hash to
			// send.
			var ret = new Dictionary<string, object>();

			return ret;
		}
	}
}
