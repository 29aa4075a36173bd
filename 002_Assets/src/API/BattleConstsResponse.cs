/*
 * Assembles the battle constants: the nested hashes under "a" and "b" are parsed into the Bgm and
 * Bp objects, then the polling interval is read from "c". All three keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleConstsResponse : Response
	{
		public BattleConstsResourcesDataResponse Bgm { get; private set; }

		public BattleConstsBpDataResponse Bp { get; private set; }

		public int PollingInterval { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Bgm = new BattleConstsResourcesDataResponse();
			this.Bgm.FromHash((Dictionary<string, object>)hash["a"]);
			this.Bp = new BattleConstsBpDataResponse();
			this.Bp.FromHash((Dictionary<string, object>)hash["b"]);
			this.PollingInterval = (int)hash["c"];
		}
	}
}
