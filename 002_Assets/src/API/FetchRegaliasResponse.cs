/*
 * Parses the fetch_regalias reply into master data entries from key a and regalia entries from key
 * b; each list element is a dictionary read by its own type.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchRegaliasResponse:Response
	{
		public FetchRegaliasResponse()
		{
		}
		public List<RegaliaMasterDataResponse> RegaliaMasters { get; private set; }
		public List<RegaliaResponse> Regalias { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Both lists are recreated here, so a repeated FromHash call drops earlier entries.
			RegaliaMasters = new List<RegaliaMasterDataResponse>();
			foreach (var regaliaMaster in (List<object>)hash["a"])
			{
				var instance = new RegaliaMasterDataResponse();
				instance.FromHash((Dictionary<string, object>)regaliaMaster);
				RegaliaMasters.Add(instance);
			}
			Regalias = new List<RegaliaResponse>();
			foreach (var regalia in (List<object>)hash["b"])
			{
				var instance = new RegaliaResponse();
				instance.FromHash((Dictionary<string, object>)regalia);
				Regalias.Add(instance);
			}
		}
	}
}
