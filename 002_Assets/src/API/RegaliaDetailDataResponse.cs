/*
 * Unpacks a regalia's description, id and rarity. It also reads main effects from "c" and effect
 * master records from "d", with each element parsed by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaDetailDataResponse : Response
	{
		public RegaliaDetailDataResponse() : base() { }

		public string Description { get; private set; }
		public int Id { get; private set; }
		public List<RegaliaEffectResponse> MainEffects { get; private set; }
		public List<RegaliaEffectMasterDataResponse> MainEffectsMaster { get; private set; }
		public int RarityId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Description = (string)hash["a"];
			// Every key read here is required.
			Id = (int)hash["e"];
			// The two lists are filled independently, so nothing here checks that they have the
			// same length or order.
			MainEffects = new List<RegaliaEffectResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
				var value = new RegaliaEffectResponse();
				value.FromHash(entry);
				MainEffects.Add(value);
			}
			MainEffectsMaster = new List<RegaliaEffectMasterDataResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["d"]) {
				var value = new RegaliaEffectMasterDataResponse();
				value.FromHash(entry);
				MainEffectsMaster.Add(value);
			}
			RarityId = (int)hash["f"];
		}
	}
}
