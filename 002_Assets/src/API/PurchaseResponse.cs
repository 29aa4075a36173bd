/*
 * Reads the result of a purchase: the monthly amount, the login bonus item flag, a count, a list
 * of LunaStoneResponse and a nested WalletResponse.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseResponse : Response
	{
		public PurchaseResponse()
		{
		}

		public int AmountOfMonth { get; private set; }
		public bool BuyableLoginBonusItem { get; private set; }
		public int Count { get; private set; }
		public List<LunaStoneResponse> LunaStones { get; private set; }
		public WalletResponse Wallet { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			AmountOfMonth = (int)hash["a"];
			BuyableLoginBonusItem = (bool)hash["e"];
			Count = (int)hash["b"];
			LunaStones = new List<LunaStoneResponse>();
			// The keys do not follow property order: key d holds the luna stone list and key c the
			// wallet dictionary, and each is parsed into new objects.
			foreach (Dictionary<string, object> item in (List<object>)hash["d"])
			{
				var val = new LunaStoneResponse();
				val.FromHash(item);
				LunaStones.Add(val);
			}
			Wallet = new WalletResponse();
			Wallet.FromHash((Dictionary<string, object>)hash["c"]);
		}
	}
}
