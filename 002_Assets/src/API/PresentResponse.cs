/*
 * Reads a present's item data, id, message, name, received date and type from keys a to i, plus an
 * optional params dictionary under key j.
 */
namespace API
{
	using System.Collections.Generic;

	public class PresentResponse : Response
	{
		public PresentResponse()
		{
		}

		public int ChildMasterId { get; private set; }
		public int Count { get; private set; }
		public string Id { get; private set; }
		public int ItemId { get; private set; }
		public int ItemTypeId { get; private set; }
		public string Message { get; private set; }
		public string Name { get; private set; }
		public Dictionary<string, object> Params { get; private set; }
		public string ReceivedDate { get; private set; }
		public string Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			ChildMasterId = (int)hash["a"];
			Count = (int)hash["b"];
			Id = (string)hash["c"];
			ItemId = (int)hash["d"];
			ItemTypeId = (int)hash["e"];
			Message = (string)hash["f"];
			Name = (string)hash["g"];
			// Params is read only when key j exists and otherwise stays null. Its contents are
			// kept as the raw dictionary.
			if (hash.ContainsKey("j"))
			{
				Params = (Dictionary<string, object>)hash["j"];
			}
			// ReceivedDate stays the string exactly as sent and is not converted to a date or
			// timestamp.
			ReceivedDate = (string)hash["h"];
			Type = (string)hash["i"];
		}
	}
}
