/*
 * Reads one arts entry: awake count, base id, level and name, a nested effect parsed from "e", a
 * Gp value, the current and next level, NextLevelPer, and a unit id and name. All keys "a" to "k"
 * are required.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleDetailArtsResponse : Response
	{
		public int AwakeCount { get; private set; }

		public int BaseId { get; private set; }

		public int BaseLevel { get; private set; }

		public string BaseName { get; private set; }

		public BattleInformationEffectResponse Effect { get; private set; }

		public int Gp { get; private set; }

		public int Level { get; private set; }

		public int NextLevel { get; private set; }

		public float NextLevelPer { get; private set; }

		public int UnitId { get; private set; }

		public string UnitName { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.AwakeCount = (int)hash["a"];
			this.BaseId = (int)hash["b"];
			this.BaseLevel = (int)hash["c"];
			this.BaseName = (string)hash["d"];
			this.Effect = new BattleInformationEffectResponse();
			this.Effect.FromHash((Dictionary<string, object>)hash["e"]);
			this.Gp = (int)hash["f"];
			this.Level = (int)hash["g"];
			this.NextLevel = (int)hash["h"];
			// NextLevelPer must be a boxed float; any other numeric box throws
			// InvalidCastException.
			this.NextLevelPer = (float)hash["i"];
			this.UnitId = (int)hash["j"];
			this.UnitName = (string)hash["k"];
		}
	}
}
