/*
 * Asks the purchase_validate endpoint to check a purchase, sending DeviceTypeId, Id and the
 * Identifier string under keys a, b and c.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseValidateRequest : Request
	{
		public PurchaseValidateRequest()
		{
			Endpoint = "purchase_validate";
		}

		public int DeviceTypeId { get; set; }
		public int Id { get; set; }
		public string Identifier { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", DeviceTypeId);
			hash.Add("b", Id);
			hash.Add("c", Identifier);
			return hash;
		}
	}
}
