/*
 * Turns the array under "a" into InformationBannerResponse objects, keeping server order.
 */
using System.Collections.Generic;

namespace API {
	public class InformationBannerListResponse : Response {
		public InformationBannerListResponse() {
		}
		public List<InformationBannerResponse> InformationBanners { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.InformationBanners = new List<InformationBannerResponse>();
			// An empty array gives an empty list, and every element must be a dictionary or the
			// cast throws InvalidCastException.
			foreach(var _item in (List<object>)hash["a"]) {
				var _informationBannerResponse4 = new InformationBannerResponse();
				_informationBannerResponse4.FromHash((Dictionary<string,object>)_item);
				this.InformationBanners.Add(_informationBannerResponse4);
			}
		}
	}
}
