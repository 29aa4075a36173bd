/*
 * Turns the list under "a" into ArchivedStoryResponse objects, one per element, with each element
 * a dictionary parsed by that type's FromHash; order follows the server list.
 */
using System.Collections.Generic;

namespace API
{
	public class ArchivedStoryListResponse : Response
	{
		public List<ArchivedStoryResponse> ArchivedStoryList { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.ArchivedStoryList = new List<ArchivedStoryResponse>();
			foreach (object current in ((List<object>)hash["a"]))
			{
				ArchivedStoryResponse archivedStoryResponse = new ArchivedStoryResponse();
				archivedStoryResponse.FromHash((Dictionary<string, object>)current);
				this.ArchivedStoryList.Add(archivedStoryResponse);
			}
		}
	}
}
