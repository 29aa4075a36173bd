/*
 * Unpacks an equip result into the regalias and units it changed, plus optional update entries,
 * with each element parsed by its own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaEquipResponse : Response
	{
		public RegaliaEquipResponse() : base() { }

		public List<RegaliaResponse> UpdateRegalias { get; private set; }
		public List<UserUnitResponse> UpdateUnits { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			UpdateRegalias = new List<RegaliaResponse>();
			// Keys "a" and "b" are required, and their elements must be dictionaries.
			foreach (Dictionary<string, object> entry in (List<object>)hash["a"]) {
				var value = new RegaliaResponse();
				value.FromHash(entry);
				UpdateRegalias.Add(value);
			}
			UpdateUnits = new List<UserUnitResponse>();
			foreach (Dictionary<string, object> entry in (List<object>)hash["b"]) {
				var value = new UserUnitResponse();
				value.FromHash(entry);
				UpdateUnits.Add(value);
			}
			// Without "c", Updates stays null instead of becoming an empty list.
			if (hash.ContainsKey("c")) {
				Updates = new List<UpdateInfoResponse>();
				foreach (Dictionary<string, object> entry in (List<object>)hash["c"]) {
					var value = new UpdateInfoResponse();
					value.FromHash(entry);
					Updates.Add(value);
				}
			}
		}
	}
}
