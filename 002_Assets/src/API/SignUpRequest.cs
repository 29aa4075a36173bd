/*
 * Packs six sign-up fields into keys "a" through "f" for sign_up, following the alphabetical order
 * of the property names.
 */
using System.Collections.Generic;

namespace API
{
	public class SignUpRequest : Request
	{
		public string ClientId { get; set; }

		public string DeviceId { get; set; }

		public int DeviceTypeId { get; set; }

		public bool Migrate { get; set; }

		public string OldClientId { get; set; }

		public string PlatformId { get; set; }

		public SignUpRequest ()
		{
			Endpoint = "sign_up";
		}

		public override Dictionary<string, object> ToHash ()
		{
			// Every field is sent even when unset: strings go as null, DeviceTypeId as 0 and
			// Migrate as false.
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", ClientId);
			hash.Add ("b", DeviceId);
			hash.Add ("c", DeviceTypeId);
			hash.Add ("d", Migrate);
			hash.Add ("e", OldClientId);
			hash.Add ("f", PlatformId);

			return hash;
		}
	}
}
