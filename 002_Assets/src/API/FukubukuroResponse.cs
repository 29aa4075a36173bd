/*
 * Parses one fukubukuro: integer BeginAt and EndAt, an Id, a Name and a Bgm string, all from
 * required keys a to e.
 */
using System.Collections.Generic;


namespace API
{
	public class FukubukuroResponse:Response
	{
		public FukubukuroResponse()
		{
		}
		public int BeginAt { get; private set; }
		public string Bgm { get; private set; }
		public int EndAt { get; private set; }
		public int Id { get; private set; }
		public string Name { get; private set; }
		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			BeginAt = (int)hash["a"];
			Bgm = (string)hash["b"];
			EndAt = (int)hash["c"];
			Id = (int)hash["d"];
			Name = (string)hash["e"];
		}
	}
}
