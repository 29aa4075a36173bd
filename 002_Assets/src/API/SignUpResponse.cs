/*
 * Reads the ClientId string under key "a" and Secret under key "b". Both keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class SignUpResponse : Response
	{
		public string ClientId { get; private set; }

		public string Secret { get; private set; }

		public SignUpResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			ClientId = (string)hash["a"];
			Secret = (string)hash["b"];
		}
	}
}
