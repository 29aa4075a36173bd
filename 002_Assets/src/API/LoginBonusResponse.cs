/*
 * Parses the login_bonus reply into a purchase flag, a check value and the list of bonuses the
 * player gets.
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusResponse : Response {
		public LoginBonusResponse() {
		}
		public bool BuyableLoginBonusItem { get; private set; }
		public int CheckedAt { get; private set; }
		public List<LoginBonusItemResponse> LoginBonuses { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// "c", "a" and "b" are all required; an empty "b" gives an empty LoginBonuses list
			// rather than null.
			this.BuyableLoginBonusItem = (bool)hash["c"];
			this.CheckedAt = (int)hash["a"];
			this.LoginBonuses = new List<LoginBonusItemResponse>();
			foreach(var _item in (List<object>)hash["b"]) {
				var _loginBonusItemResponse3 = new LoginBonusItemResponse();
				_loginBonusItemResponse3.FromHash((Dictionary<string,object>)_item);
				this.LoginBonuses.Add(_loginBonusItemResponse3);
			}
		}
	}
}
