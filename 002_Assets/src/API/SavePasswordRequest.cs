/*
 * Sends Password under key "a" and PasswordConfirmation under key "b" to save_password. This class
 * makes no check that the two match.
 */
using System.Collections.Generic;

namespace API
{
	public class SavePasswordRequest : Request
	{
		public string Password { get; set; }

		public string PasswordConfirmation { get; set; }

		public SavePasswordRequest ()
		{
			Endpoint = "save_password";
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", Password);
			hash.Add ("b", PasswordConfirmation);

			return hash;
		}
	}
}
