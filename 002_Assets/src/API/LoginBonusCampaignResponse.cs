/*
 * Reads one login bonus campaign with its bonus type, id, name and item list. BeginAt, EndAt and
 * DisplayOrder are optional.
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusCampaignResponse : Response {
		public LoginBonusCampaignResponse() {
		}
		public int BeginAt { get; private set; }
		public int BonusType { get; private set; }
		public int CampaignId { get; private set; }
		public string CampaignName { get; private set; }
		public int DisplayOrder { get; private set; }
		public int EndAt { get; private set; }
		public List<LoginBonusItemMasterResponse> Items { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Each missing optional key leaves its field at 0; for example, a hash without "e"
			// gives EndAt 0, so 0 has to be read as "not given". DisplayOrder uses key "g", which
			// sits after "f" even though the field is declared earlier.
			if(hash.ContainsKey("a")) {
			this.BeginAt = (int)hash["a"];
			}
			this.BonusType = (int)hash["b"];
			this.CampaignId = (int)hash["c"];
			this.CampaignName = (string)hash["d"];
			if(hash.ContainsKey("g")) {
			this.DisplayOrder = (int)hash["g"];
			}
			if(hash.ContainsKey("e")) {
			this.EndAt = (int)hash["e"];
			}
			// Items is required under "f"; each element is parsed into a
			// LoginBonusItemMasterResponse, which in turn requires a full item master under "c".
			this.Items = new List<LoginBonusItemMasterResponse>();
			foreach(var _item in (List<object>)hash["f"]) {
				var _loginBonusItemMasterResponse6 = new LoginBonusItemMasterResponse();
				_loginBonusItemMasterResponse6.FromHash((Dictionary<string,object>)_item);
				this.Items.Add(_loginBonusItemMasterResponse6);
			}
		}
	}
}
