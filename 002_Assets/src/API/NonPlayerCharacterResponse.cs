/*
 * Builds a non-player character from a response dictionary, where key a holds the leader unit's
 * nested dictionary and key b holds the quest id.
 */
namespace API
{
	using System.Collections.Generic;

	public class NonPlayerCharacterResponse : Response
	{
		public NonPlayerCharacterResponse()
		{
		}

		public UserUnitResponse HelperUnit { get; private set; }
		public UserUnitResponse LeaderUnit { get; private set; }
		public int QuestId { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// The helper unit is optional, so without key c HelperUnit stays null, while the
			// leader under key a is always required.
			if (hash.ContainsKey("c"))
			{
				HelperUnit = new UserUnitResponse();
				HelperUnit.FromHash((Dictionary<string, object>)hash["c"]);
			}
			LeaderUnit = new UserUnitResponse();
			LeaderUnit.FromHash((Dictionary<string, object>)hash["a"]);
			QuestId = (int)hash["b"];
		}
	}
}
