/*
 * Fills one banner with its id string, begin and end values, command data, description, home
 * location, two flags, name and sort order.
 */
using System.Collections.Generic;

namespace API
{
	public class BannerResponse : Response
	{
		public string BannerId { get; private set; }

		public int BeginAt { get; private set; }

		public string Command { get; private set; }

		public int CommandId { get; private set; }

		public string CommandType { get; private set; }

		public string Description { get; private set; }

		public int EndAt { get; private set; }

		public string HomeLocation { get; private set; }

		public int Id { get; private set; }

		public bool Information { get; private set; }

		public bool ListView { get; private set; }

		public string Name { get; private set; }

		public int SortOrder { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.BannerId = (string)hash["a"];
			this.BeginAt = (int)hash["b"];
			// Only the command string "c" and the command id "d" are optional; without them
			// Command stays null and CommandId stays 0. CommandType "e" is always required.
			if (hash.ContainsKey("c"))
			{
				this.Command = (string)hash["c"];
			}
			if (hash.ContainsKey("d"))
			{
				this.CommandId = (int)hash["d"];
			}
			this.CommandType = (string)hash["e"];
			this.Description = (string)hash["f"];
			this.EndAt = (int)hash["g"];
			this.HomeLocation = (string)hash["h"];
			this.Id = (int)hash["i"];
			this.Information = (bool)hash["j"];
			// ListView reads "m", after Name and SortOrder took "k" and "l".
			this.ListView = (bool)hash["m"];
			this.Name = (string)hash["k"];
			this.SortOrder = (int)hash["l"];
		}
	}
}
