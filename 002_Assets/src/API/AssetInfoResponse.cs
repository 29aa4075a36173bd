/*
 * Describes one asset entry: asset and dependency lists kept as raw object lists, a CRC and a
 * version hash as strings, a numeric version and two load flags.
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class AssetInfoResponse : Response
	{
		public List<object> Assets { get; private set; }

		public string Crc { get; private set; }

		public List<object> Dependencies { get; private set; }

		public string Name { get; private set; }

		public bool Predownload { get; private set; }

		public bool Preload { get; private set; }

		public int Version { get; private set; }

		public string VersionHash { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Assets = (List<object>)hash["a"];
			this.Crc = (string)hash["b"];
			this.Dependencies = (List<object>)hash["c"];
			this.Name = (string)hash["d"];
			// Predownload reads "h" while Preload reads "e", so keys are not in property order;
			// check the letter when changing a field.
			this.Predownload = (bool)hash["h"];
			this.Preload = (bool)hash["e"];
			this.Version = (int)hash["f"];
			this.VersionHash = (string)hash["g"];
		}
	}
}
