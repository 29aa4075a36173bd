/*
 * Parses every dictionary in the list under "a" into a BannerResponse and collects them in Banners
 * in server order.
 */
using System.Collections.Generic;

namespace API
{
	public class BannerListResponse : Response
	{
		public List<BannerResponse> Banners { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Banners = new List<BannerResponse>();
			foreach (object current in ((List<object>)hash["a"]))
			{
				BannerResponse bannerResponse = new BannerResponse();
				bannerResponse.FromHash((Dictionary<string, object>)current);
				this.Banners.Add(bannerResponse);
			}
		}
	}
}
