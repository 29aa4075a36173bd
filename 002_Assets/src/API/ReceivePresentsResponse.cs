/*
 * Unpacks the result of claiming presents: received items, units and regalias, the ids that were
 * claimed, update entries and the new wallet. Each nested object is parsed by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class ReceivePresentsResponse : Response
	{
		public ReceivePresentsResponse() : base() { }

		public List<ItemResponse> Items { get; private set; }
		public List<object> ReceivedIds { get; private set; }
		public List<RegaliaResponse> Regalias { get; private set; }
		public List<UserUnitResponse> Units { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		public WalletResponse Wallet { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Items = new List<ItemResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["a"]) {
				var value = new ItemResponse();
				value.FromHash(entry);
				Items.Add(value);
			}
			// ReceivedIds keeps the raw list object from the hash, with untyped elements, instead
			// of copying it.
			ReceivedIds = (List<object>)hash["b"];
			// Regalias stays null rather than empty when "f" is absent; every other key is
			// required.
			if (hash.ContainsKey("f")) {
				Regalias = new List<RegaliaResponse>();
				foreach (Dictionary<string, object> entry in (List<object>)hash["f"]) {
					var value = new RegaliaResponse();
					value.FromHash(entry);
					Regalias.Add(value);
				}
			}
			Units = new List<UserUnitResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
				var value = new UserUnitResponse();
				value.FromHash(entry);
				Units.Add(value);
			}
			Updates = new List<UpdateInfoResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["d"]) {
				var value = new UpdateInfoResponse();
				value.FromHash(entry);
				Updates.Add(value);
			}
			// The wallet is parsed last, from the required "e" dictionary.
			Wallet = new WalletResponse();
			Wallet.FromHash((Dictionary<string, object>)hash["e"]);
		}
	}
}
