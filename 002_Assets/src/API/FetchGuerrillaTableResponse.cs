/*
 * Parses the fetch_guerrilla_table reply: key a is a nested dictionary turned into CurrentTable,
 * and key b is the integer UpdatedAt.
 */
using System.Collections.Generic;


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
