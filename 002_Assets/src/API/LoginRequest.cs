/*
 * Builds the login body, sending RegistrationId under key "a"; a null value is still added as a
 * key.
 */
using System.Collections.Generic;

namespace API {
	public class LoginRequest : Request {
		public LoginRequest() {
			this.Endpoint = "login";
		}
		
		public string RegistrationId { get; set; }
		
		public override Dictionary<string, object> ToHash() 
		{
			Dictionary<string, object> hash = new Dictionary<string, object>();
			hash.Add("a", this.RegistrationId);
			return hash;
		}
	}
}
