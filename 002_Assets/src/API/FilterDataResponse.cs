/*
 * Reads one filter entry in which only Id, under key c, is required. The other six ints are read
 * only when their key is present and otherwise keep their default of 0 or an earlier value.
 */
using System.Collections.Generic;


namespace API
{
	public class FilterDataResponse:Response
	{
		public FilterDataResponse()
		{
		}
		public int AlbumIndex { get; private set; }
		public int AttributeId { get; private set; }
		public int Id { get; private set; }
		public int RarityId { get; private set; }
		public int RealmId { get; private set; }
		public int SpeciesId { get; private set; }
		public int TypeId { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			if (hash.ContainsKey("a"))
			{
				AlbumIndex = (int)hash["a"];
			}
			if (hash.ContainsKey("b"))
			{
				AttributeId = (int)hash["b"];
			}
			Id = (int)hash["c"];
			if (hash.ContainsKey("d"))
			{
				RarityId = (int)hash["d"];
			}
			if (hash.ContainsKey("e"))
			{
				RealmId = (int)hash["e"];
			}
			// SpeciesId is read from key g, and TypeId, below, from key f.
			if (hash.ContainsKey("g"))
			{
				SpeciesId = (int)hash["g"];
			}
			if (hash.ContainsKey("f"))
			{
				TypeId = (int)hash["f"];
			}
		}
	}
}
