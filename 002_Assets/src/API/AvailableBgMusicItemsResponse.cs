/*
 * Builds BgmList by parsing each dictionary in the list under "a" as a UserBgMusicResponse,
 * keeping order; every FromHash call makes a fresh list.
 */
using System.Collections.Generic;

namespace API
{
	public class AvailableBgMusicItemsResponse : Response
	{
		public List<UserBgMusicResponse> BgmList { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BgmList = new List<UserBgMusicResponse>();
			foreach (object current in ((List<object>)hash["a"]))
			{
				UserBgMusicResponse userBgMusicResponse = new UserBgMusicResponse();
				userBgMusicResponse.FromHash((Dictionary<string, object>)current);
				this.BgmList.Add(userBgMusicResponse);
			}
		}
	}
}
