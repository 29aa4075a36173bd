/*
 * Copies a balloon's size, text, text size and type from keys "a" to "d"; size and type arrive as
 * strings, text size as a boxed int.
 */
using System;
using System.Collections.Generic;

namespace API
{
	public class BalloonResponse : Response
	{
		public string Size { get; private set; }

		public string Text { get; private set; }

		public int TextSize { get; private set; }

		public string Type { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			this.Size = (string)hash["a"];
			this.Text = (string)hash["b"];
			this.TextSize = (int)hash["c"];
			this.Type = (string)hash["d"];
		}
	}
}
