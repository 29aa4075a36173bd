/*
 * Reads one basic score bonus as three required strings: a name under "a", point text under "b"
 * and value text under "c".
 */
using System.Collections.Generic;
using System;

namespace API
{
	public class QuestScoreBasicBonusResponse : Response
	{
		public QuestScoreBasicBonusResponse() {}

		public string Name { get; private set; }
		public string PointText { get; private set; }
		public string ValueText { get; private set; }

		public override void FromHash(Dictionary<string, System.Object> hash)
		{
			base.FromHash(hash);
			Name = (string)hash["a"];
			PointText = (string)hash["b"];
			ValueText = (string)hash["c"];
		}
	}
}
