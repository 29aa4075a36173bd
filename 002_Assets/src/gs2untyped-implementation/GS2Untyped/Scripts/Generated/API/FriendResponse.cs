using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class FriendResponse:Response
	{
		public FriendResponse()
		{
		}
		public int HelpedAt { get; private set; }
		public PlayerInformationResponse PlayerInformation { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			HelpedAt = (int)hash["a"];
			PlayerInformation = new PlayerInformationResponse();
			PlayerInformation.FromHash((Dictionary<string, object>)hash["b"]);
		}
	}
}
