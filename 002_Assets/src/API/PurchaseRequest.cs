/*
 * Sends a purchase with DeviceTypeId under key a and the Receipt string under key b. The receipt
 * is passed along unchanged.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseRequest : Request
	{
		public PurchaseRequest()
		{
			Endpoint = "purchase";
		}

		public int DeviceTypeId { get; set; }
		public string Receipt { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", DeviceTypeId);
			hash.Add("b", Receipt);
			return hash;
		}
	}
}
