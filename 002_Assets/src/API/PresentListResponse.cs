/*
 * Builds two lists of PresentResponse from the response dictionary: the received history from key
 * a and the current presents from key b.
 */
namespace API
{
	using System.Collections.Generic;

	public class PresentListResponse : Response
	{
		public PresentListResponse()
		{
		}

		public List<PresentResponse> PresentReceivedHistories { get; private set; }
		public List<PresentResponse> Presents { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			PresentReceivedHistories = new List<PresentResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["a"])
			{
				var val = new PresentResponse();
				val.FromHash(item);
				PresentReceivedHistories.Add(val);
			}
			// Both lists are required. If key b is missing, the exception is thrown after
			// PresentReceivedHistories has already been filled.
			Presents = new List<PresentResponse>();
			foreach (Dictionary<string, object> item in (List<object>)hash["b"])
			{
				var val = new PresentResponse();
				val.FromHash(item);
				Presents.Add(val);
			}
		}
	}
}
