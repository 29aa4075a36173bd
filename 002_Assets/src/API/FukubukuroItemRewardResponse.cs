/*
 * Parses one reward of a fukubukuro item. It always builds an item master from key d, and builds a
 * unit master only when key e is present.
 */
using System.Collections.Generic;


namespace API
{
	public class FukubukuroItemRewardResponse:Response
	{
		public FukubukuroItemRewardResponse()
		{
		}
		public string Caution { get; private set; }
		public int Count { get; private set; }
		public int DisplayOrder { get; private set; }
		public int ItemId { get; private set; }
		public ItemMasterResponse ItemMaster { get; private set; }
		public UnitMasterDataResponse UnitMaster { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Caution is optional; without key f it stays null.
			if (hash.ContainsKey("f"))
			{
				Caution = (string)hash["f"];
			}
			Count = (int)hash["a"];
			DisplayOrder = (int)hash["b"];
			ItemId = (int)hash["c"];
			ItemMaster = new ItemMasterResponse();
			ItemMaster.FromHash((Dictionary<string, object>)hash["d"]);
			// Without key e, UnitMaster stays null, so callers must check it before use.
			if (hash.ContainsKey("e"))
			{
				UnitMaster = new UnitMasterDataResponse();
				UnitMaster.FromHash((Dictionary<string, object>)hash["e"]);
			}
		}
	}
}
