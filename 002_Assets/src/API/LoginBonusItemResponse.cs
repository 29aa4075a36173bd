/*
 * Reads one player's entry in a login bonus: Accumulation, the current BonusIndex, the campaign it
 * belongs to and its story lines.
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusItemResponse : Response {
		public LoginBonusItemResponse() {
		}
		public int Accumulation { get; private set; }
		public int BonusIndex { get; private set; }
		public LoginBonusCampaignResponse Campaign { get; private set; }
		public List<LoginBonusStoryResponse> Stories { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Accumulation = (int)hash["a"];
			this.BonusIndex = (int)hash["b"];
			// The campaign under "c" is required and parsed in full, items included, before the
			// stories; each element of "d" becomes a LoginBonusStoryResponse in order.
			this.Campaign = new LoginBonusCampaignResponse();
			this.Campaign.FromHash((Dictionary<string,object>)hash["c"]);
			this.Stories = new List<LoginBonusStoryResponse>();
			foreach(var _item in (List<object>)hash["d"]) {
				var _loginBonusStoryResponse4 = new LoginBonusStoryResponse();
				_loginBonusStoryResponse4.FromHash((Dictionary<string,object>)_item);
				this.Stories.Add(_loginBonusStoryResponse4);
			}
		}
	}
}
