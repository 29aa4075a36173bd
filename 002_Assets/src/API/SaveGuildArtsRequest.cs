/*
 * Sends two lists to save_guild_arts: BaseArts under key "a" and ChoicedUnitIds under key "b".
 */
using System.Collections.Generic;

namespace API
{
	public class SaveGuildArtsRequest : Request
	{
		public List<object> BaseArts { get; set; }

		public List<object> ChoicedUnitIds { get; set; }

		public SaveGuildArtsRequest ()
		{
			Endpoint = "save_guild_arts";
			// Both lists start empty, so the hash carries null only if a caller replaces them with
			// null.
			BaseArts = new List<object> ();
			ChoicedUnitIds = new List<object> ();
		}

		public override Dictionary<string, object> ToHash ()
		{
			var hash = new Dictionary<string, object> ();
			hash.Add ("a", BaseArts);
			hash.Add ("b", ChoicedUnitIds);

			return hash;
		}
	}
}
