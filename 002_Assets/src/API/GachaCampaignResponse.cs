/*
 * Parses one gacha campaign. BeginAt, EndAt and the overriding interface are optional, while the
 * gacha id, id, first-limited flag, name and type id are required.
 */
using System.Collections.Generic;


namespace API
{
	public class GachaCampaignResponse:Response
	{
		public GachaCampaignResponse()
		{
		}
		public int BeginAt { get; private set; }
		public int EndAt { get; private set; }
		public int GachaId { get; private set; }
		public int Id { get; private set; }
		public bool IsFirstLimited { get; private set; }
		public string Name { get; private set; }
		public GachaInterfaceResponse OverridedInterface { get; private set; }
		public int TypeId { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// A missing begin or end key leaves that value at 0, so a 0 cannot be told apart from
			// an absent key.
			if (hash.ContainsKey("a"))
			{
				BeginAt = (int)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				EndAt = (int)hash["b"];
			}
			GachaId = (int)hash["c"];
			Id = (int)hash["d"];
			IsFirstLimited = (bool)hash["e"];
			Name = (string)hash["f"];
			// OverridedInterface stays null when key g is absent.
			if (hash.ContainsKey("g"))
			{
				OverridedInterface = new GachaInterfaceResponse();
				OverridedInterface.FromHash((Dictionary<string, object>)hash["g"]);
			}
			TypeId = (int)hash["h"];
		}
	}
}
