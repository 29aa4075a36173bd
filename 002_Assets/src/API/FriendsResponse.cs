/*
 * Parses the friends reply by building one FriendResponse per dictionary in the list under key a,
 * keeping the order of that list.
 */
using System.Collections.Generic;


namespace API
{
	public class FriendsResponse:Response
	{
		public FriendsResponse()
		{
		}
		public List<FriendResponse> Friends { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Friends = new List<FriendResponse>();
			foreach (var friend in (List<object>)hash["a"])
			{
				var instance = new FriendResponse();
				instance.FromHash((Dictionary<string, object>)friend);
				Friends.Add(instance);
			}
		}
	}
}
