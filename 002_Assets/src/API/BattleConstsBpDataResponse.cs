/*
 * Reads a cure amount from "a" and its message from "b"; both keys are required.
 */
using System.Collections.Generic;

namespace API
{
	public class BattleConstsBpDataResponse : Response
	{
		public int CureBpAmount { get; private set; }

		public string CureBpMessage { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.CureBpAmount = (int)hash["a"];
			this.CureBpMessage = (string)hash["b"];
		}
	}
}
