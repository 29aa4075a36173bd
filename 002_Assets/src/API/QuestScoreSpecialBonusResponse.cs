/*
 * Reads one special score bonus as two required strings: a name under "a" and point text under
 * "b", with no value text.
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestScoreSpecialBonusResponse : Response
	{
		public QuestScoreSpecialBonusResponse() {}

		public string Name { get; private set; }
		public string PointText { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Name = (string)hash["a"];
			PointText = (string)hash["b"];
		}
	}
}
