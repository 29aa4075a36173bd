/*
 * Asks "asset_infos" for asset data, sending AssetBundleHost under "a" and DeviceTypeId under "b".
 * An unset host is sent as null and an unset device type as 0.
 */
using System.Collections.Generic;

namespace API
{
	public class AssetInfosRequest : Request
	{
		public AssetInfosRequest()
		{
			base.Endpoint = "asset_infos";
		}

		public string AssetBundleHost { get; set; }

		public int DeviceTypeId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			return new Dictionary<string, object>
			{
				{
					"a",
					this.AssetBundleHost
				},
				{
					"b",
					this.DeviceTypeId
				}
			};
		}
	}
}
