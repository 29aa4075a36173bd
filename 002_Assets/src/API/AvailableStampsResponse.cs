/*
 * Builds Stamps by parsing each dictionary under "a" as a UserStampResponse in server order; an
 * empty list gives an empty, non-null Stamps.
 */
using System.Collections.Generic;

namespace API
{
	public class AvailableStampsResponse : Response
	{
		public List<UserStampResponse> Stamps { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Stamps = new List<UserStampResponse>();
			foreach (object current in ((List<object>)hash["a"]))
			{
				UserStampResponse userStampResponse = new UserStampResponse();
				userStampResponse.FromHash((Dictionary<string, object>)current);
				this.Stamps.Add(userStampResponse);
			}
		}
	}
}
