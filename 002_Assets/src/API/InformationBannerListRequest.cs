/*
 * Targets information_banner_list with no parameters; ToHash returns a new empty dictionary.
 */
using System.Collections.Generic;

namespace API {
	public class InformationBannerListRequest : Request {
		public InformationBannerListRequest() {
			this.Endpoint = "information_banner_list";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
