/*
 * Unpacks one ranking reward entry from a hash: the rank border, item identifiers, count, name and
 * type, plus an optional raw parameter map.
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class RankingBonusResponse : Response
	{
		public RankingBonusResponse() : base() { }

		public int BorderRank { get; private set; }
		public int ChildMasterId { get; private set; }
		public int Count { get; private set; }
		public int EventId { get; private set; }
		public int ItemId { get; private set; }
		public int ItemTypeId { get; private set; }
		public string Name { get; private set; }
		/// <summary>
		/// Kept as the raw nested dictionary and not parsed further; it is null when the reply
		/// omits it.
		/// </summary>
		public Dictionary<string, object> Params { get; private set; }
		public string Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			// Keys "a" to "h" are required and are unboxed exactly, so a missing key or a
			// different numeric type throws.
			BorderRank = (int)hash["a"];
			ChildMasterId = (int)hash["b"];
			Count = (int)hash["c"];
			EventId = (int)hash["d"];
			ItemId = (int)hash["e"];
			ItemTypeId = (int)hash["f"];
			Name = (string)hash["g"];
			if (hash.ContainsKey("i")) {
				Params = (Dictionary<string, object>)hash["i"];
			}
			Type = (string)hash["h"];
		}
	}
}
