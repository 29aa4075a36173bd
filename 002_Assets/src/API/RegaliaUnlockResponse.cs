/*
 * Parses the reply to a regalia unlock into the changed user units from required key "a" and
 * optional update entries from "b". Each element is parsed by its own type's FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RegaliaUnlockResponse : Response
	{
		public RegaliaUnlockResponse()
		{
		}

		public List<UserUnitResponse> UpdateUnits { get; private set; }

		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			UpdateUnits = new List<UserUnitResponse>();
			foreach (object item in (List<object>)hash["a"])
			{
				UserUnitResponse userUnitResponse = new UserUnitResponse();
				userUnitResponse.FromHash((Dictionary<string, object>)item);
				UpdateUnits.Add(userUnitResponse);
			}
			// Updates stays null when "b" is absent, whereas after a successful parse UpdateUnits
			// is a list, possibly empty.
			if (hash.ContainsKey("b"))
			{
				Updates = new List<UpdateInfoResponse>();
				foreach (object item2 in (List<object>)hash["b"])
				{
					UpdateInfoResponse updateInfoResponse = new UpdateInfoResponse();
					updateInfoResponse.FromHash((Dictionary<string, object>)item2);
					Updates.Add(updateInfoResponse);
				}
			}
		}
	}
}
