/*
 * Parses the reply to leaving a guild: the required Result flag under a and an optional list of
 * UpdateInfoResponse entries under b.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildMemberDropoutResponse : Response
	{
		public GuildMemberDropoutResponse() {}

		public bool Result { get; private set; }
		public List<UpdateInfoResponse> Updates { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Result = (bool)(hash["a"]);

			// Updates stays null when b is absent, not an empty list.
			if( hash.ContainsKey("b") )
			{
				Updates = new List<UpdateInfoResponse>();
				foreach( var tmp in (List<object>)(hash["b"]) )
				{
					UpdateInfoResponse vv = new UpdateInfoResponse();
					vv.FromHash((Dictionary<string, object>)tmp);
					Updates.Add(vv);
				}
			}
		}
	}
}
