/*
 * Parses the gacha_detail reply into a list of rates from key a and a list of ball lineups from
 * key b, each built from nested dictionaries.
 */
using System.Collections.Generic;


namespace API
{
	public class GachaDetailResponse:Response
	{
		public GachaDetailResponse()
		{
		}
		public List<GachaRateResponse> GachaRates { get; private set; }
		public List<BallLineupResponse> Lineups { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			GachaRates = new List<GachaRateResponse>();
			foreach (var gachaRate in (List<object>)hash["a"])
			{
				var instance = new GachaRateResponse();
				instance.FromHash((Dictionary<string, object>)gachaRate);
				GachaRates.Add(instance);
			}
			// Lineups are read after rates, so a bad rate entry throws before any lineup is
			// parsed.
			Lineups = new List<BallLineupResponse>();
			foreach (var lineup in (List<object>)hash["b"])
			{
				var instance = new BallLineupResponse();
				instance.FromHash((Dictionary<string, object>)lineup);
				Lineups.Add(instance);
			}
		}
	}
}
