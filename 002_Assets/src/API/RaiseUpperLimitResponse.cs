/*
 * Unpacks a hash reply into a result flag, a list of update entries and a wallet, with each nested
 * object parsed by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RaiseUpperLimitResponse : Response
	{
		public RaiseUpperLimitResponse() : base() { }

		public bool Result { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		public WalletResponse Wallet { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Result = (bool)hash["a"];
			Updates = new List<UpdateInfoResponse>();
			// Every element of "b" must be a dictionary, or the foreach cast throws.
			foreach (Dictionary<string, object> entry in (List<object>)hash["b"]) {
				var value = new UpdateInfoResponse();
				value.FromHash(entry);
				Updates.Add(value);
			}
			Wallet = new WalletResponse();
			Wallet.FromHash((Dictionary<string, object>)hash["c"]);
		}
	}
}
