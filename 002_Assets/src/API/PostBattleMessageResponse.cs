/*
 * Turns the list under key a into FetchBattleLogResponse objects, one per dictionary and in list
 * order. An empty list gives an empty Messages rather than null.
 */
namespace API
{
	using System.Collections.Generic;

	public class PostBattleMessageResponse : Response
	{
		public PostBattleMessageResponse()
		{
		}

		public List<FetchBattleLogResponse> Messages { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Messages = new List<FetchBattleLogResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["a"])
			{
				var val = new FetchBattleLogResponse();
				val.FromHash(item);
				Messages.Add(val);
			}
		}
	}
}
