/*
 * Reads one banner. The keys do not follow field order: Command is "b", CommandType "c", Id "e",
 * BannerId "f" and Name "g", and "a" and "d" are never read.
 */
using System.Collections.Generic;

namespace API {
	public class InformationBannerResponse : Response {
		public InformationBannerResponse() {
		}
		public int BannerId { get; private set; }
		public string Command { get; private set; }
		public int CommandType { get; private set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BannerId = (int)hash["f"];
			this.Command = (string)hash["b"];
			this.CommandType = (int)hash["c"];
			this.Id = (int)hash["e"];
			this.Name = (string)hash["g"];
		}
	}
}
