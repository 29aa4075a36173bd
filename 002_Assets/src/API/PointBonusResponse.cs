/*
 * Reads a point bonus from a response dictionary. It mixes required fields with an optional id,
 * list visibility, params, regalia detail and round, which keep their defaults when their keys are
 * missing.
 */
namespace API
{
	using System.Collections.Generic;

	public class PointBonusResponse : Response
	{
		public PointBonusResponse()
		{
		}

		public int ChildMasterId { get; private set; }
		public int Count { get; private set; }
		public int EventId { get; private set; }
		public int Id { get; private set; }
		public int ItemId { get; private set; }
		public int ItemTypeId { get; private set; }
		public bool ListVisible { get; private set; }
		public string Name { get; private set; }
		public int NecessaryPoint { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public RegaliaDetailDataResponse RegaliaDetail { get; private set; }
		public int Round { get; private set; }
		public string Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			ChildMasterId = (int)hash["a"];
			Count = (int)hash["b"];
			EventId = (int)hash["c"];
			// Id uses key i while the required keys run from a to h. Without key i, Id stays 0.
			if (hash.ContainsKey("i"))
			{
				Id = (int)hash["i"];
			}
			ItemId = (int)hash["d"];
			ItemTypeId = (int)hash["e"];
			if (hash.ContainsKey("l"))
			{
				ListVisible = (bool)hash["l"];
			}
			Name = (string)hash["f"];
			NecessaryPoint = (int)hash["g"];
			if (hash.ContainsKey("k"))
			{
				// Params keeps the nested dictionary object exactly as received, without parsing
				// its contents.
				Params = (Dictionary<string, object>)hash["k"];
			}
			if (hash.ContainsKey("m"))
			{
				// RegaliaDetail is built only when key m is present; otherwise it stays null.
				RegaliaDetail = new RegaliaDetailDataResponse();
				RegaliaDetail.FromHash((Dictionary<string, object>)hash["m"]);
			}
			if (hash.ContainsKey("j"))
			{
				Round = (int)hash["j"];
			}
			Type = (string)hash["h"];
		}
	}
}
