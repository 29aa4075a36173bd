/*
 * Targets the login_bonus endpoint with no parameters; ToHash returns a new empty dictionary.
 */
using System.Collections.Generic;

namespace API {
	public class LoginBonusRequest : Request {
		public LoginBonusRequest() {
			this.Endpoint = "login_bonus";
		}
		
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			return hash;
		}
	}
}
