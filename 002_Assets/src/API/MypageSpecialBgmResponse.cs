/*
 * Reads an asset name, begin and end integers, and a name from keys a to d of a response
 * dictionary.
 */
namespace API
{
	using System.Collections.Generic;

	public class MypageSpecialBgmResponse : Response
	{
		public MypageSpecialBgmResponse()
		{
		}

		public string AssetName { get; private set; }
		public int BeginAt { get; private set; }
		public int EndAt { get; private set; }
		public string Name { get; private set; }

		public override void FromHash(Dictionary<string, object> hash)
		{
			base.FromHash(hash);
			AssetName = (string)hash["a"];
			// The int casts unbox, so a value stored as a boxed long or double throws
			// InvalidCastException, and a missing key throws KeyNotFoundException.
			BeginAt = (int)hash["b"];
			EndAt = (int)hash["c"];
			Name = (string)hash["d"];
		}
	}
}
