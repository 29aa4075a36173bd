/*
 * Builds DegreeList by parsing each dictionary in the list under key a into a new DegreeResponse,
 * in list order. An element that is not a dictionary makes the foreach cast throw.
 */
namespace API
{
	using System.Collections.Generic;

	public class PlayerDegreeListResponse : Response
	{
		public PlayerDegreeListResponse()
		{
		}

		public List<DegreeResponse> DegreeList { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			DegreeList = new List<DegreeResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["a"])
			{
				var val = new DegreeResponse();
				val.FromHash(item);
				DegreeList.Add(val);
			}
		}
	}
}
