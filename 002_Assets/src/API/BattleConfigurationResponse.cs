/*
 * Reads the quest clear and quest start voice names from "a" and "b", each optional; a missing key
 * leaves that property null.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleConfigurationResponse : Response
	{
		public string QuestClearVoice { get; private set; }

		public string QuestStartVoice { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				this.QuestClearVoice = (string)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				this.QuestStartVoice = (string)hash["b"];
			}
		}
	}
}
