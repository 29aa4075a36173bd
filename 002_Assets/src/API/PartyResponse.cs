/*
 * Reads a party id, leader id and member id list from keys a, b and c. MemberIds is the same list
 * object held in the dictionary, not a copy.
 */
namespace API
{
	using System.Collections.Generic;

	public class PartyResponse : Response
	{
		public PartyResponse()
		{
		}

		public int Id { get; private set; }
		public string LeaderId { get; private set; }
		public List<object> MemberIds { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Id = (int)hash["a"];
			LeaderId = (string)hash["b"];
			MemberIds = (List<object>)hash["c"];
		}
	}
}
