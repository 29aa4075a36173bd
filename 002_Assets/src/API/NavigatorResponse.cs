/*
 * Copies navigator face, image, text, pattern and page values from a response dictionary. The keys
 * do not follow property order: key c goes to PatternId and key d to NaviFaceId.
 */
namespace API
{
	using System.Collections.Generic;

	public class NavigatorResponse : Response
	{
		public NavigatorResponse()
		{
		}

		public string NaviFaceId { get; private set; }
		public int NaviImageId { get; private set; }
		public string NaviText { get; private set; }
		public int PatternId { get; private set; }
		public int UsePage { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			NaviFaceId = (string)hash["d"];
			NaviImageId = (int)hash["e"];
			NaviText = (string)hash["f"];
			PatternId = (int)hash["c"];
			UsePage = (int)hash["g"];
		}
	}
}
