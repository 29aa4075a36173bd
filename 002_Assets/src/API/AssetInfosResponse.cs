/*
 * Reads an asset list reply: a checksum string, a clear flag, a raw master list, and the entries
 * under "b", each parsed as an AssetInfoResponse in server order.
 */
using System.Collections.Generic;

namespace API
{
	public class AssetInfosResponse : Response
	{
		public string Chksum { get; private set; }

		public bool Clear { get; private set; }

		public List<object> FetchMasterList { get; private set; }

		public List<AssetInfoResponse> Infos { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Chksum = (string)hash["c"];
			this.Clear = (bool)hash["a"];
			this.FetchMasterList = (List<object>)hash["d"];
			this.Infos = new List<AssetInfoResponse>();
			// Every element must be a dictionary; any other element throws InvalidCastException
			// and leaves Infos only partly filled.
			foreach (object current in ((List<object>)hash["b"]))
			{
				AssetInfoResponse assetInfoResponse = new AssetInfoResponse();
				assetInfoResponse.FromHash((Dictionary<string, object>)current);
				this.Infos.Add(assetInfoResponse);
			}
		}
	}
}
