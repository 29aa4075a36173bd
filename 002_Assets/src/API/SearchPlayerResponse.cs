/*
 * Builds PlayerDetail from the nested dictionary under key "a". A missing key or a non-dictionary
 * value throws.
 */
using System.Collections.Generic;

namespace API
{
	public class SearchPlayerResponse : Response
	{
		public PlayerDetailResponse PlayerDetail { get; private set; }

		public SearchPlayerResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			PlayerDetail = new PlayerDetailResponse ();
			PlayerDetail.FromHash ((Dictionary<string,object>)hash["a"]);
		}
	}
}
