/*
 * Builds the regalia_composite payload: material items under "a", material regalia ids under "b",
 * and the target regalia id under "c".
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaCompositeRequest : Request
	{
		public RegaliaCompositeRequest()
		{
			Endpoint = "regalia_composite";
			MaterialItems = new List<object>();
			MaterialRegaliaIds = new List<object>();
		}

		public List<object> MaterialItems { get; set; }
		public List<object> MaterialRegaliaIds { get; set; }
		/// <summary>
		/// Left null unless set, in which case a null value is sent under "c".
		/// </summary>
		public string RegaliaId { get; set; }

		public override Dictionary<string, object> ToHash()
		{
			var hash = new Dictionary<string, object>();
			hash.Add("a", MaterialItems);
			hash.Add("b", MaterialRegaliaIds);
			hash.Add("c", RegaliaId);
			return hash;
		}
	}
}
