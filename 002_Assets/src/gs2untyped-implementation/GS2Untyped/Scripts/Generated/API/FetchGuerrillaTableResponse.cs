using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FetchGuerrillaTableResponse:Response
	{
		public FetchGuerrillaTableResponse()
		{
		}
		public GuerrillaTableResponse CurrentTable { get; private set; }
		public int UpdatedAt { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			CurrentTable = new GuerrillaTableResponse();
			CurrentTable.FromHash((Dictionary<string, object>)hash["a"]);
			UpdatedAt = (int)hash["b"];
		}
	}
}
