using System.Collections.Generic;

using MsgPack;
using Untyped = GS2.Untyped;
using GS2.Client.Version.Version20150401;
using Protocol = GS2.Core.Protocol;

namespace API
{
	public class GachaInfoRequest:Request
	{
		public bool IsLogin { get; set; }
		public GachaInfoRequest()
		{
			Endpoint = "gacha_info";
		}
		public override Dictionary<string, object> ToHash()
		{
			var result = new Dictionary<string, object>();
			result.Add("a", IsLogin);
			return result;
		}
	}
}
