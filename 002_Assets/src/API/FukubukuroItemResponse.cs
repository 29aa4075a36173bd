/*
 * Parses one fukubukuro item: flags, cost, ids, names and limit count from keys a to g and i, plus
 * a reward list from key h. Every key is required here, since none is guarded by ContainsKey.
 */
using System.Collections.Generic;


namespace API
{
	public class FukubukuroItemResponse:Response
	{
		public FukubukuroItemResponse()
		{
		}
		public bool Buyable { get; private set; }
		public int Cost { get; private set; }
		public int FukubukuroId { get; private set; }
		public int Id { get; private set; }
		public string Label { get; private set; }
		public int LimitCount { get; private set; }
		public string Name { get; private set; }
		public List<FukubukuroItemRewardResponse> Rewards { get; private set; }
		public string TabName { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			Buyable = (bool)hash["a"];
			Cost = (int)hash["b"];
			FukubukuroId = (int)hash["c"];
			Id = (int)hash["d"];
			Label = (string)hash["e"];
			LimitCount = (int)hash["f"];
			Name = (string)hash["g"];
			// Each reward is a nested dictionary parsed by its own type, and the list keeps the
			// order the hash supplies.
			Rewards = new List<FukubukuroItemRewardResponse>();
			foreach (var reward in (List<object>)hash["h"])
			{
				var instance = new FukubukuroItemRewardResponse();
				instance.FromHash((Dictionary<string, object>)reward);
				Rewards.Add(instance);
			}
			TabName = (string)hash["i"];
		}
	}
}
