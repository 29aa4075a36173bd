/*
 * Requests purchase information for a device type: ToHash sends DeviceTypeId, boxed as an int,
 * under key a.
 */
namespace API
{
	using System.Collections.Generic;

	public class PurchaseInfoRequest : Request
	{
		public PurchaseInfoRequest()
		{
			Endpoint = "purchase_info";
		}

		public int DeviceTypeId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", DeviceTypeId);
			return hash;
		}
	}
}
