/*
 * Parses one guild invitation: the inviting guild from the nested hash under a and the invitation
 * Id under b, both required.
 */
using UnityEngine;
using System.Collections.Generic;

namespace API
{
	public class GuildInvitationInformationResponse : Response
	{
		public GuildInvitationInformationResponse() {}

		public GuildResponse Guild { get; private set; }
		public int Id { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);

			Guild = new GuildResponse();
			Guild.FromHash((Dictionary<string, object>)(hash["a"]));

			Id = (int)(hash["b"]);
		}
	}
}
