/*
 * Reads the fetch_fukubukuros reply into two lists: items from key a and the fukubukuros
 * themselves from key b, each element a dictionary parsed by its own response type.
 */
using System.Collections.Generic;


namespace API
{
	public class FetchFukubukurosResponse:Response
	{
		public FetchFukubukurosResponse()
		{
		}
		public List<FukubukuroItemResponse> FukubukuroItems { get; private set; }
		public List<FukubukuroResponse> Fukubukuros { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			FukubukuroItems = new List<FukubukuroItemResponse>();
			// Both keys are required and must hold a List<object>; a missing key throws, and a
			// null value fails when the foreach starts.
			foreach (var fukubukuroItem in (List<object>)hash["a"])
			{
				var instance = new FukubukuroItemResponse();
				instance.FromHash((Dictionary<string, object>)fukubukuroItem);
				FukubukuroItems.Add(instance);
			}
			Fukubukuros = new List<FukubukuroResponse>();
			foreach (var fukubukuro in (List<object>)hash["b"])
			{
				var instance = new FukubukuroResponse();
				instance.FromHash((Dictionary<string, object>)fukubukuro);
				Fukubukuros.Add(instance);
			}
		}
	}
}
