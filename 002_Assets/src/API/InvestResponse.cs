/*
 * Parses the invest reply into the updated facility under "a" and a list of updates under "b".
 */
using System.Collections.Generic;

namespace API {
	public class InvestResponse : Response {
		public InvestResponse() {
		}
		public GuildFacilityResponse Facility { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Facility = new GuildFacilityResponse();
			this.Facility.FromHash((Dictionary<string,object>)hash["a"]);
			// Each element of "b" is parsed into a new UpdateInfoResponse; an empty array gives an
			// empty list, and a missing key throws.
			this.Updates = new List<UpdateInfoResponse>();
			foreach(var _item in (List<object>)hash["b"]) {
				var _updateInfoResponse2 = new UpdateInfoResponse();
				_updateInfoResponse2.FromHash((Dictionary<string,object>)_item);
				this.Updates.Add(_updateInfoResponse2);
			}
		}
	}
}
