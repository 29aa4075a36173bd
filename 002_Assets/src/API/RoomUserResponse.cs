/*
 * Reads one room member from a hash whose keys "a" to "f" map in order to the six properties. The
 * leader unit under "c" is built by calling UserUnitResponse's own FromHash.
 */
using System.Collections.Generic;

namespace API
{
	public class RoomUserResponse : Response
	{
		public bool IsFriend { get; private set; }
		public bool IsGuildMember { get; private set; }
		public UserUnitResponse LeaderUnit { get; private set; }
		public string Name { get; private set; }
		public int Rank { get; private set; }
		public string UserId { get; private set; }

		public RoomUserResponse ()
		{
		}

		public override void FromHash (Dictionary<string,object> hash)
		{
			base.FromHash (hash);

			IsFriend = (bool)hash["a"];
			IsGuildMember = (bool)hash["b"];
			LeaderUnit = new UserUnitResponse ();
			// Key "c" must hold a nested dictionary. A missing key throws, and so does any value
			// below that is not boxed as exactly the cast type.
			LeaderUnit.FromHash ((Dictionary<string,object>)hash["c"]);
			Name = (string)hash["d"];
			Rank = (int)hash["e"];
			UserId = (string)hash["f"];
		}
	}
}
